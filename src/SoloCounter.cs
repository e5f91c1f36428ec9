/*
 * Tracks a player's progress through the chart's solo sections, shows it as a percentage on a HUD
 * text, then grades the result. StartSolo loads the current section's note count and end time, and
 * AddPoint raises the hit count and the shown percent. A coroutine pulses the text while the solo
 * runs, then shows a grade and the bonus. UpdateFeedback closes a solo, moves to the next section
 * and adds the bonus to the player's challenge score. Online local players send their state to the
 * lobby, and snapshots replay a remote player's state through the same methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SoloCounter : MonoBehaviour
{
	public GameManager Manager;

	[SerializeField]
	private Text textObject;

	private RectTransform rectPointsTransform;

	[SerializeField]
	private Image Solo_HUD;

	public BasePlayer Player;

	public List<Section> Sections;

	[HideInInspector]
	public int Percent;

	private int maxSoloPoints;

	private int lastPercent;

	private int soloPoints;

	private int soloIndex;

	private float soloEndTime;

	private bool increasing;

	private bool isOnline;

	private bool blockOutput = true;

	private Vector2 currentScale;

	private Vector2 initialScale = new Vector2(0.7f, 0.7f);

	private Coroutine scaleCoroutine;

	private string challengeText = "";

	private int soloScore;

	private static string[] soloTexts;

	[HideInInspector]
	public PlayerGameplayState Hud;

	private WaitForSeconds fullfade = new WaitForSeconds(0.032f);

	private WaitForSeconds showtime = new WaitForSeconds(1.5f);

	public void LoadSections(Chart chart)
	{
		if (!Player.playerStuff.IsRemote)
		{
			// ProDrums charts are searched as Drums. Remote players get no sections here; their
			// progress arrives through snapshots.
			Sections = ChartProcessor.GetSoloSections(chart, Player.notes, Player.playerStuff.playerProfile.ChartInstrument == Chart.Instrument2.ProDrums ? Chart.Instrument2.Drums : Player.playerStuff.playerProfile.ChartInstrument, Player.playerStuff.playerProfile.ChartDifficulty);
		}
	}

	private void InitializeSoloTexts()
	{
		if (soloTexts == null)
		{
			// The array is static, so all counters share it and it is filled only once. Entry 8 is
			// a template whose %points% token is later replaced with the bonus.
			soloTexts = new string[9];
			soloTexts[0] = Localization.Instance.TranslateText("Perfect Solo!");
			soloTexts[1] = Localization.Instance.TranslateText("Awesome Solo!");
			soloTexts[2] = Localization.Instance.TranslateText("Great Solo!");
			soloTexts[3] = Localization.Instance.TranslateText("Good Solo!");
			soloTexts[4] = Localization.Instance.TranslateText("Solid Solo!");
			soloTexts[5] = Localization.Instance.TranslateText("Okay Solo...");
			soloTexts[6] = Localization.Instance.TranslateText("Messy Solo...");
			soloTexts[7] = Localization.Instance.TranslateText("Awesome Choke!");
			soloTexts[8] = Localization.Instance.TranslateText("soloPointsText");
		}
	}

	private void Awake()
	{
		Solo_HUD.enabled = false;
		textObject.text = "";
		rectPointsTransform = textObject.rectTransform;
		Random.InitState(Time.frameCount + (int)(Time.time * 1000f));
		InitializeSoloTexts();
	}

	public void AddPoint()
	{
		if (blockOutput)
		{
			return;
		}
		if (!Player.playerStuff.IsRemote)
		{
			// Clamping keeps extra hits from passing 100%. Example: 7 hits of 20 gives 35.
			soloPoints = Mathf.Clamp(soloPoints + 1, 0, maxSoloPoints);
			Percent = (int)((float)soloPoints / maxSoloPoints * 100f);
		}
		// For remote players the caller has already set Percent. Only a changed value rewrites the
		// text and restarts the pulse at 0.85 scale.
		if (Percent == lastPercent)
		{
			return;
		}
		textObject.text = Percent + "%";
		lastPercent = Percent;
		increasing = true;
		currentScale.x = (currentScale.y = 0.85f);
		if (isOnline)
		{
			Hud.SendSceneState(Percent, false, 0, 0, 0f);
		}
	}

	private IEnumerator DelayedShakeScale()
	{
		// Every 0.032 s the scale shrinks by 0.04 until it rests at 0.7. The loop runs while the
		// solo is open or the song is before soloEndTime. After that the grade and then the bonus
		// each show for 1.5 s before the HUD hides.
		while (true)
		{
			if (!blockOutput || Manager.songTime < soloEndTime)
			{
				if (increasing)
				{
					currentScale.x -= 0.04f;
					currentScale.y -= 0.04f;
					if ((double)currentScale.x < 0.7)
					{
						currentScale.x = (currentScale.y = 0.7f);
						increasing = false;
					}
					rectPointsTransform.localScale = currentScale;
				}
				yield return fullfade;
				continue;
			}
			break;
		}
		yield return null;
		textObject.text = challengeText;
		yield return showtime;
		textObject.text = soloTexts[8].Replace("%points%", $"{soloScore}");
		yield return showtime;
		Solo_HUD.enabled = false;
		textObject.text = "";
	}

	public void StartSolo()
	{
		Solo_HUD.enabled = true;
		blockOutput = false;
		// Starting at -1 lets the AddPoint call below bring it to 0. Setting lastPercent to -1
		// forces "0%" to be drawn.
		soloPoints = -1;
		Percent = 0;
		lastPercent = -1;
		maxSoloPoints = Sections[soloIndex].NoteCount;
		soloEndTime = Sections[soloIndex].EndTime;
		AddPoint();
		if (scaleCoroutine != null)
		{
			StopCoroutine(scaleCoroutine);
		}
		scaleCoroutine = StartCoroutine(DelayedShakeScale());
	}

	public void UpdateFeedback()
	{
		blockOutput = true;
		soloIndex++;
		if (Percent >= 50)
		{
			// The bonus grows with hits and with accuracy above half. Example: 15 of 20 gives 15 *
			// 0.5 * 10 = 75, times 10 is 750. A perfect 20 of 20 gives 2000.
			soloScore = (int)((float)soloPoints * (((float)soloPoints / maxSoloPoints - 0.5f) * 2f) * 10f) * 10;
		}
		else
		{
			soloScore = 0;
		}
		if (Percent == 100)
		{
			challengeText = soloTexts[0];
		}
		else if (Percent >= 95)
		{
			challengeText = soloTexts[1];
		}
		else if (Percent >= 90)
		{
			challengeText = soloTexts[2];
		}
		else if (Percent >= 80)
		{
			challengeText = soloTexts[3];
		}
		else if (Percent >= 70)
		{
			challengeText = soloTexts[4];
		}
		else if (Percent >= 60)
		{
			challengeText = soloTexts[5];
		}
		else
		{
			// Below 60% there is no bonus.
			soloScore = 0;
			challengeText = soloTexts[6];
		}
		// Ending exactly one note short overrides the grade with the choke text.
		if (soloPoints == maxSoloPoints - 1)
		{
			challengeText = soloTexts[7];
		}
		Player.challengeScore += soloScore;
		if (isOnline)
		{
			Hud.SendSceneState(Percent, true, soloPoints, maxSoloPoints, soloEndTime);
		}
		rectPointsTransform.localScale = initialScale;
	}

	private void Start()
	{
		if (CHNetManager.instance.IsConnected && !Player.playerStuff.IsRemote)
		{
			isOnline = true;
			Hud = (PlayerGameplayState)OnlineLobby.Instance.GetState(GameCommand.Solo);
		}
		if ((int)Player.playerStuff.playerProfile.highwayLength > Player.playerStuff.playerProfile.highwayLength.DefaultValue)
		{
			RectTransform soloMove = base.transform.parent.Find("Solo Move").GetComponent<RectTransform>();
			base.transform.localPosition = soloMove.localPosition;
			base.transform.localScale = soloMove.localScale;
		}
	}

	public void ApplySnapshot(SoloSnapshot soloInfo)
	{
		// If no solo is open, one is restarted first. When soloActive is set, the counts are taken
		// from the snapshot and UpdateFeedback grades the solo, which also advances soloIndex.
		if (blockOutput)
		{
			ResetSolo();
		}
		Percent = soloInfo.percent;
		AddPoint();
		if (soloInfo.soloActive)
		{
			soloPoints = soloInfo.soloPoints;
			maxSoloPoints = soloInfo.soloSize;
			soloEndTime = soloInfo.soloEndTime;
			UpdateFeedback();
		}
	}

	public void RestoreSnapshot(SoloSnapshot soloInfo)
	{
		if (blockOutput)
		{
			ResetSolo();
		}
		Percent = soloInfo.percent;
		AddPoint();
		if (soloInfo.soloActive)
		{
			soloPoints = soloInfo.soloPoints;
			maxSoloPoints = soloInfo.soloSize;
			soloEndTime = soloInfo.soloEndTime;
			UpdateFeedback();
		}
	}

	public void ResetSolo()
	{
		Solo_HUD.enabled = true;
		blockOutput = false;
		lastPercent = -1;
		soloPoints = 0;
		Percent = 0;
		soloEndTime = 0f;
		// A connected remote player in the in-game menu gets its values reset, but the animation
		// is not restarted.
		if (CHNetManager.instance.IsConnected && Player.playerStuff.IsRemote && SettingsController.inGameMenu)
		{
			return;
		}
		if (scaleCoroutine != null)
		{
			StopCoroutine(scaleCoroutine);
		}
		scaleCoroutine = StartCoroutine(DelayedShakeScale());
	}

	/// <summary>
	/// Stops the animation, hides the HUD and returns to the first section.
	/// </summary>
	public void Reset()
	{
		if (scaleCoroutine != null)
		{
			StopCoroutine(scaleCoroutine);
		}
		Solo_HUD.enabled = false;
		textObject.text = "";
		soloIndex = 0;
	}
}
