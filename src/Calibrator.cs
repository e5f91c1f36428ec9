/*
 * Runs a two-stage timing calibration screen, audio first and then video, driven by the phase
 * switch in Update. Start builds a fixed grid of beat times and hands it to ToneGenerator. Each
 * run rebuilds the grid, restarts the real-time clock and clears the latency graph. SongPosition
 * is measured from startTime, and each tap is matched to the nearest beat so its signed offset can
 * be recorded. Once the position passes endTime, the average offset is stored in milliseconds, and
 * later button presses choose between retrying, moving on, or committing settings and leaving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using StrikeCore;
using TMPro;

public class Calibrator : MonoBehaviour
{
	[SerializeField]
	private Transform strikeline;

	[SerializeField]
	private TextMeshProUGUI startText;

	[SerializeField]
	private LatencySpreadDisplay latencyGraph;

	/// <summary>
	/// Real-time origin of SongPosition; during audio runs it is shifted once so the clock lines up
	/// with the tone playback position.
	/// </summary>
	private float startTime;

	private float currentTime;

	private float songPosition;

	/// <summary>
	/// Selects which branch Update runs each frame; only the reset and finish methods change it.
	/// </summary>
	private CalibrationPhase phase;

	private List<BeatMark> beats;

	private CHPlayer activePlayer;

	/// <summary>
	/// Set at the start of an audio run and cleared on the first frame the tone reports a nonzero
	/// position.
	/// </summary>
	private bool awaitingAudioSync;

	/// <summary>
	/// One second past the last beat: with the default grid that is 25.5 + 1 = 26.5 s.
	/// </summary>
	private double endTime;

	private CalVideoRenderer videoRenderer;

	private static double bpm = 120d;

	private static int[] subdivisions = new int[]
	{
		4,
		4,
		4,
		4,
		4,
		4
	};

	public List<BeatMark> Beats
	{
		get
		{
			return beats;
		}
		private set
		{
			beats = value;
		}
	}

	public float SongPosition
	{
		get
		{
			return songPosition;
		}
		private set
		{
			songPosition = value;
		}
	}

	private void Start()
	{
		// Called with false here; the VideoFinished exit path calls it with true before leaving
		// the scene.
		GlobalVariables.instance.ApplyFPSCap(false);
		videoRenderer = GetComponent<CalVideoRenderer>();
		Beats = BuildBeats();
		ToneGenerator.SetNotes(Beats);
		phase = CalibrationPhase.Intro;
		endTime = Beats[Beats.Count - 1].BeatTime + 1d;
	}

	private static List<BeatMark> BuildBeats()
	{
		List<BeatMark> beatMarks = new List<BeatMark>();
		// Four beats at the tempo: at 120 bpm, 1 / 2 * 4 = 2 s per measure.
		double measureLength = 1d / (bpm / 60d) * 4d;
		int subdivisionIndex = 0;
		// The first measure starts one measure in, so the first beat is at 2 s and leaves time for
		// the countdown.
		double measureStart = measureLength;
		for (int i = 0; i < 12; i++)
		{
			int notesInMeasure = subdivisions[subdivisionIndex];
			double noteSpacing = measureLength / notesInMeasure;
			for (int j = 0; j < notesInMeasure; j++)
			{
				BeatMark beat = new BeatMark();
				beat.BeatTime = measureStart + j * noteSpacing;
				beatMarks.Add(beat);
			}
			measureStart += measureLength;
			// Advances the subdivision after measures 2, 4, 6, 8 and 10, so the index ends at 5,
			// the last slot of subdivisions. With every slot at 4, the grid is 48 beats spaced 0.5
			// s apart, from 2.0 s to 25.5 s.
			if (i > 0 && i % 2 == 0)
			{
				subdivisionIndex++;
			}
		}
		return beatMarks;
	}

	private void UpdateCountdown()
	{
		double tonePosition = ToneGenerator.GetPosition();
		double beatLength = 1d / (bpm / 60d);
		if (tonePosition > 0d)
		{
			startText.gameObject.SetActive(true);
			// Shows whole beats elapsed on the tone clock: 1.2 s / 0.5 s gives 1.
			startText.text = string.Format("<size=75>{0}</size>", (int)(tonePosition / beatLength));
		}
		// Hides the count after four beats (2 s), the moment the first real beat arrives.
		if (tonePosition > beatLength * 4d)
		{
			startText.gameObject.SetActive(false);
		}
	}

	private void UpdateSongPosition()
	{
		currentTime = Time.realtimeSinceStartup;
		SongPosition = currentTime - startTime;
	}

	public void ResetAudioTimerAwaitSync()
	{
		ToneGenerator.Play();
	}

	public void RegisterBeatTap()
	{
		// Ignores taps more than half a second outside the beat range; with the default grid that
		// is before 1.5 s or after 26.0 s.
		if (SongPosition < Beats[0].BeatTime - 0.5 || SongPosition > Beats[Beats.Count - 1].BeatTime + 0.5)
		{
			return;
		}
		BeatMark beat = FindNearestBeat();
		// The beat must be within one second, not already hit, and the active player must have
		// pressed a button this frame.
		float distance = Math.Abs(SongPosition - (float)beat.BeatTime);
		if (!beat.Hit && distance < 1f && activePlayer.rewiredPlayer.GetAnyButtonDown())
		{
			beat.HitTime = SongPosition;
			beat.Hit = true;
			// Positive samples mean the tap came late: a tap at 2.03 s on the 2.0 s beat records
			// 0.03.
			latencyGraph.SpawnSampleAt0((float)(SongPosition - beat.BeatTime));
		}
	}

	public void ResetVideoCalibration(CHPlayer player)
	{
		Beats = BuildBeats();
		startTime = Time.realtimeSinceStartup;
		currentTime = Time.realtimeSinceStartup;
		phase = CalibrationPhase.Video;
		activePlayer = player;
		videoRenderer.Reset();
		latencyGraph.ClearAllSamples();
	}

	public void BeginAudioCalibrationReset(CHPlayer player)
	{
		Beats = BuildBeats();
		startTime = Time.realtimeSinceStartup;
		currentTime = Time.realtimeSinceStartup;
		phase = CalibrationPhase.Audio;
		activePlayer = player;
		videoRenderer.Reset();
		awaitingAudioSync = true;
		latencyGraph.ClearAllSamples();
		ResetAudioTimerAwaitSync();
	}

	/// <summary>
	/// Scans forward from the renderer's current beat index and stops at the first beat whose
	/// distance grows. This works because the beat times rise in order. On equal distances the
	/// earlier beat is kept.
	/// </summary>
	public BeatMark FindNearestBeat()
	{
		BeatMark result = null;
		float nearestDistance = 100f;
		EnumerableRanges.ValueRangeEnumerator<BeatMark> enumerator = EnumerableRanges.EnumerateRange<BeatMark>(Beats, videoRenderer.CurrentBeatIndex, int.MaxValue).GetEnumerator();
		while (enumerator.MoveNext())
		{
			BeatMark beat = enumerator.Current;
			float distance = Math.Abs((float)beat.BeatTime - SongPosition);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				result = beat;
			}
			else if (distance > nearestDistance)
			{
				break;
			}
		}
		return result;
	}

	private CHPlayer GetPlayerPressingAny()
	{
		foreach (CHPlayer player in GlobalVariables.instance.CHPlayerList)
		{
			if (player.isPlaying && player.rewiredPlayer.GetAnyButtonDown())
			{
				return player;
			}
		}
		return null;
	}

	private CHPlayer GetPlayerPressingRed()
	{
		foreach (CHPlayer player in GlobalVariables.instance.CHPlayerList)
		{
			if (player.isPlaying && player.rewiredPlayer.GetButtonDown(1))
			{
				return player;
			}
		}
		return null;
	}

	private CHPlayer GetPlayerPressingGreen()
	{
		foreach (CHPlayer player in GlobalVariables.instance.CHPlayerList)
		{
			if (player.isPlaying && player.rewiredPlayer.GetButtonDown(0))
			{
				return player;
			}
		}
		return null;
	}

	private void FinishVideoCalibration()
	{
		startText.gameObject.SetActive(true);
		// Rounds up to whole milliseconds: an average of 0.0123 s gives 13, and −0.0123 s gives
		// −12.
		int offsetMs = Mathf.CeilToInt((float)BeatTiming.AverageOffset(Beats) * 1000f);
		SettingsController.VideoCalibration.CurrentValue = offsetMs;
		startText.text = string.Format("Video Cal: {0} ms\npress green to return to the main menu, or red to try again!", offsetMs);
		phase = CalibrationPhase.VideoFinished;
	}

	private void FinishAudioCalibration()
	{
		startText.gameObject.SetActive(true);
		int offsetMs = Mathf.CeilToInt((float)BeatTiming.AverageOffset(Beats) * 1000f);
		startText.text = string.Format("Audio Cal: {0} ms\npress green to calibrate video, or red to try again!", offsetMs);
		// Recomputes the same rounded average that is shown in startText.
		SettingsController.AudioCalibration.CurrentValue = Mathf.CeilToInt((float)BeatTiming.AverageOffset(Beats) * 1000f);
		ToneGenerator.Stop();
		phase = CalibrationPhase.AudioFinished;
	}

	private void Update()
	{
		switch (phase)
		{
		case CalibrationPhase.Intro:
		{
			CHPlayer player = GetPlayerPressingAny();
			if (player != null)
			{
				BeginAudioCalibrationReset(player);
				startText.gameObject.SetActive(false);
				return;
			}
			break;
		}
		case CalibrationPhase.Audio:
			if (awaitingAudioSync)
			{
				double tonePosition = ToneGenerator.GetPosition();
				// Waits until the tone reports progress before aligning the clock.
				if (tonePosition == 0.0)
				{
					return;
				}
				double drift = Time.realtimeSinceStartup - startTime - tonePosition;
				// After the shift, realtimeSinceStartup − startTime equals tonePosition, so taps
				// are timed against the audio.
				startTime += (float)drift;
				awaitingAudioSync = false;
			}
			UpdateCountdown();
			UpdateSongPosition();
			RegisterBeatTap();
			if (SongPosition > endTime)
			{
				FinishAudioCalibration();
				return;
			}
			break;
		case CalibrationPhase.AudioFinished:
			{
				CHPlayer player = GetPlayerPressingRed();
				if (player != null)
				{
					BeginAudioCalibrationReset(player);
					startText.gameObject.SetActive(false);
					return;
				}
				player = GetPlayerPressingGreen();
				if (player != null)
				{
					ResetVideoCalibration(player);
					startText.gameObject.SetActive(false);
					return;
				}
				break;
			}
		case CalibrationPhase.Video:
			UpdateSongPosition();
			RegisterBeatTap();
			if (SongPosition > endTime)
			{
				FinishVideoCalibration();
			}
			// Still renders on the frame the run finishes, before the phase change takes effect on
			// the next frame.
			videoRenderer.Render();
			return;
		case CalibrationPhase.VideoFinished:
			{
				CHPlayer player = GetPlayerPressingRed();
				if (player != null)
				{
					ResetVideoCalibration(player);
					startText.gameObject.SetActive(false);
					return;
				}
				player = GetPlayerPressingGreen();
				if (player != null)
				{
					// Green restores the frame cap, commits the settings and loads the main menu
					// scene.
					GlobalVariables.instance.ApplyFPSCap(true);
					Settings.Commit(false);
					SceneManager.LoadScene("Main Menu");
				}
				break;
			}
		}
	}
}
