/*
 * Drives a star-progress bar. AddPointsFromStart turns an accumulated score into nine star
 * thresholds. UpdateProgress, fed the current score, advances past every threshold reached,
 * swapping the head and tail sprites and playing particles. It then scales the bar and moves the
 * particle emitter by the fraction covered between the last and next threshold. Every 0.3 seconds
 * it also re-reads a hex colour to tint the bar.
 */
using System.Linq;
using UnityEngine;

public class StarProgress : MonoBehaviour
{
	public void Start()
	{
		sr = BarTransform.gameObject.GetComponent<SpriteRenderer>();
		Debug.Log(sr.color.ToString() + " starprogress");
		origColor = sr.color;
		HeadRenderer.sprite = (TailRenderer.sprite = null);
		// With the defaults this leaves 1.63 - 1.07 = 0.56, so the particle x runs from 1.07 at 0%
		// to 1.63 when the bar is full.
		widthAdderStart -= starSize;
		starpartOffsetY = starparticleTransform.localPosition.y;
		if (!SettingsController.particles)
		{
			v = starParticles.emission;
			v.enabled = false;
		}
	}

	public void Reset()
	{
		currentStarNumber = 0;
		scoreRange = 0;
		oldBracket = 0;
		HeadRenderer.sprite = (TailRenderer.sprite = null);
	}

	public void AddPointsFromStart(int newScore)
	{
		if (GlobalVariables.instance.isPracticeEnabled)
		{
			return;
		}
		progressScore += newScore;
		Reset();
		for (int i = 0; i < starBrackets.Length; i++)
		{
			// Thresholds are rounded up; for example, progressScore 1000 gives 100, 500, 1000,
			// 2000 and so on up to 6000.
			starBrackets[i] = Mathf.CeilToInt((float)progressScore * StarProgress.StepMultipliers[i]);
		}
	}

	public void UpdateProgress(int newScore)
	{
		ticker += Time.deltaTime;
		if (ticker > 0.3f)
		{
			ticker -= 0.3f;
			string colorHex = cUtilityClass.starProgressColor;
			if (lastColor != colorHex)
			{
				lastColor = colorHex;
				StrikeCore.HexColor hexColor = StrikeCore.HexColor.FromHexString(lastColor);
				Color color = new Color((float)hexColor.Red, (float)hexColor.Green, (float)hexColor.Blue, 1f);
				// White falls back to the bar's starting colour and black hides the bar.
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
		if (starBrackets == null)
		{
			return;
		}
		if (currentStarNumber == maxStarNumber)
		{
			return;
		}
		if (newScore == newScorePreviousFrame)
		{
			return;
		}
		int nextBracket = starBrackets[currentStarNumber];
		newScorePreviousFrame = newScore;
		// A large score jump can pass several thresholds in one call.
		while (currentStarNumber < maxStarNumber && newScore >= nextBracket)
		{
			oldBracket = nextBracket;
			currentStarNumber++;
			nextBracket = starBrackets[currentStarNumber];
			// Frames needs at least maxStarNumber + 1 entries, since it is indexed up to 8.
			HeadRenderer.sprite = (TailRenderer.sprite = Frames[currentStarNumber]);
			starParticles.Play();
			if (currentStarNumber == maxStarNumber)
			{
				// Once the last star is reached the bar is drawn full, and the early return skips
				// the percentage update.
				BarTransform.localScale = new Vector3(barWidthStart, 0.15f, 1f);
				starparticleTransform.localPosition = new Vector3(starSize + widthAdderStart, starpartOffsetY, 0f);
				return;
			}
			scoreRange = nextBracket - oldBracket;
		}
		prevPercentage = percentage;
		if (scoreRange > 0)
		{
			percentage = (float)newScore - (float)oldBracket;
			percentage /= (float)scoreRange;
		}
		else
		{
			// Before the first star, scoreRange is 0, so the fraction is measured against the
			// first threshold: 50 of 100 gives 0.5.
			percentage = (float)newScore / (float)nextBracket;
		}
		if (percentage != prevPercentage)
		{
			BarTransform.localScale = new Vector3(barWidthStart * percentage, 0.15f, 1f);
			starparticleTransform.localPosition = new Vector3(starSize + widthAdderStart * percentage, starpartOffsetY, 0f);
		}
	}

	[SerializeField]
	private ParticleSystem starParticles;

	public Transform BarTransform;

	public Transform starparticleTransform;

	public SpriteRenderer HeadRenderer;

	public SpriteRenderer TailRenderer;

	public Sprite[] Frames;

	private int[] starBrackets = new int[9];

	private int currentStarNumber;

	private int maxStarNumber = 8;

	private int oldBracket;

	private int scoreRange;

	private int progressScore;

	private float barWidthStart = 3.51f;

	private float starSize = 1.07f;

	private float widthAdderStart = 1.63f;

	private float starpartOffsetY;

	private float prevPercentage;

	/// <summary>
	/// Starting at -1 makes the first computed fraction differ, so the bar is drawn on the first
	/// update.
	/// </summary>
	private float percentage = -1f;

	private int newScorePreviousFrame = -1;

	public static readonly float[] StepMultipliers = (from x in new float[] { 0.1f, 0.5f, 1f, 2f, 2.8f, 3.6f, 4.4f, 5.2f, 6f }
		select x * 1f).ToArray<float>();

	private ParticleSystem.EmissionModule v;

	private SpriteRenderer sr;

	private float ticker;

	private string lastColor;

	private Color origColor;
}
