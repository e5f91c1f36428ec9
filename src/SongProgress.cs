/*
 * Drives a song progress bar: each physics tick turns the game manager's song time into a 0–1
 * fraction, then scales a fill sprite, slides a knob and publishes a percentage. The fill colour
 * is rechecked on a slower cadence.
 */
using Cysharp.Text;
using DiscordRPC;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongProgress : MonoBehaviour
{

	private float knobStartX = 1.06f;
	private float knobEndX = 1.655f;
	private Vector3 knobPosition = new Vector3(1.06f, -0.148f, 0f);
	private Vector3 fillScale = new Vector3(0f, 0.1f, 1f);
	private float fillMaxWidth = 3.71f;
	private GameManager gameManager;
	public Transform fillTransform;
	public Transform knobTransform;
	[SerializeField]
	public PracticeUI practiceUI;
	private bool deafened;
	private SpriteRenderer sr;
	private int ticker;
	private string lastColor;
	private Color origColor;

	private void Start()
	{
		sr = fillTransform.gameObject.GetComponent<SpriteRenderer>();
		origColor = sr.color;
		Debug.Log(sr.color.ToString() + " songprogress");
		fillTransform.localScale = fillScale;
		knobPosition.y = knobTransform.localPosition.y;
		knobTransform.localPosition = knobPosition;
	}

	private void OnEnable()
	{
		GameObject manager = GameObject.Find("Game Manager");
		gameManager = manager.GetComponent<GameManager>();
	}

	private void FixedUpdate()
	{
		ticker++;
		// The counter runs 1 to 16 and resets, so the colour check runs on every sixteenth tick,
		// and only when the setting string changed.
		if (ticker > 15)
		{
			ticker = 0;
			string songProgressColor = cUtilityClass.songProgressColor;
			if (lastColor != songProgressColor)
			{
				lastColor = songProgressColor;
				HexColor hexColor = HexColor.FromHexString(lastColor);
				Color color = new Color((float)hexColor.Red, (float)hexColor.Green, (float)hexColor.Blue);
				// Pure white restores the fill's starting colour; black hides it.
				if (color == new Color(1f, 1f, 1f, 1f))
				{
					color = origColor;
				}
				if (color == Color.black)
				{
					color = Color.clear;
				}
				sr.color = color;
			}
		}
		// Before the song starts (negative time) the bar keeps its last state.
		if (!(gameManager.songTime < 0.0))
		{
			float progress;
			if (!GlobalVariables.instance.isPracticeEnabled)
			{
				progress = (float)(gameManager.songTime / gameManager.songEndTime);
			}
			else
			{
				// Measured from the practice start: start 30, end 90, time 60 gives 0.5.
				progress = (float)((gameManager.songTime - gameManager.practiceStartTime) / (gameManager.songEndTime - gameManager.practiceStartTime));
			}
			progress = Mathf.Clamp(progress, 0f, 1f);
			// Rounding up makes any progress above zero report at least 1.
			GlobalVariables.progress = Mathf.CeilToInt(progress * 100f);
			knobPosition.x = knobStartX + (knobEndX - knobStartX) * progress;
			fillScale.x = fillMaxWidth * progress;
			fillTransform.localScale = fillScale;
			knobTransform.localPosition = knobPosition;
		}
	}
}
