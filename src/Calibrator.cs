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

	private float startTime;

	private float currentTime;

	private float songPosition;

	private CalibrationPhase phase;

	private List<BeatMark> beats;

	private CHPlayer activePlayer;

	private bool awaitingAudioSync;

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
			return this.beats;
		}
		private set
		{
			this.beats = value;
		}
	}

	public float SongPosition
	{
		get
		{
			return this.songPosition;
		}
		private set
		{
			this.songPosition = value;
		}
	}

	private void Start()
	{
		GlobalVariables.instance.ApplyFPSCap(false);
		this.videoRenderer = base.GetComponent<CalVideoRenderer>();
		this.Beats = Calibrator.BuildBeats();
		ToneGenerator.SetNotes(this.Beats);
		this.phase = CalibrationPhase.Intro;
		this.endTime = this.Beats[this.Beats.Count - 1].BeatTime + 1d;
	}

	private static List<BeatMark> BuildBeats()
	{
		List<BeatMark> list = new List<BeatMark>();
		double measureLength = 1d / (Calibrator.bpm / 60d) * 4d;
		int subdivisionIndex = 0;
		double measureStart = measureLength;
		for (int i = 0; i < 12; i++)
		{
			int notesInMeasure = Calibrator.subdivisions[subdivisionIndex];
			double noteSpacing = measureLength / (double)notesInMeasure;
			for (int j = 0; j < notesInMeasure; j++)
			{
				BeatMark beat = new BeatMark();
				beat.BeatTime = measureStart + (double)j * noteSpacing;
				list.Add(beat);
			}
			measureStart += measureLength;
			if (i > 0 && i % 2 == 0)
			{
				subdivisionIndex++;
			}
		}
		return list;
	}

	private void UpdateCountdown()
	{
		double tonePosition = ToneGenerator.GetPosition();
		double beatLength = 1d / (Calibrator.bpm / 60d);
		if (tonePosition > 0d)
		{
			this.startText.gameObject.SetActive(true);
			this.startText.text = string.Format("<size=75>{0}</size>", (int)(tonePosition / beatLength));
		}
		if (tonePosition > beatLength * 4d)
		{
			this.startText.gameObject.SetActive(false);
		}
	}

	private void UpdateSongPosition()
	{
		this.currentTime = Time.realtimeSinceStartup;
		this.SongPosition = this.currentTime - this.startTime;
	}

	public void ResetAudioTimerAwaitSync()
	{
		ToneGenerator.Play();
	}

	public void RegisterBeatTap()
	{
		if (this.SongPosition < this.Beats[0].BeatTime - 0.5 || this.SongPosition > this.Beats[this.Beats.Count - 1].BeatTime + 0.5)
		{
			return;
		}
		BeatMark beat = this.FindNearestBeat();
		float distance = Math.Abs(this.SongPosition - (float)beat.BeatTime);
		if (!beat.Hit && distance < 1f && this.activePlayer.rewiredPlayer.GetAnyButtonDown())
		{
			beat.HitTime = this.SongPosition;
			beat.Hit = true;
			this.latencyGraph.SpawnSampleAt0((float)(this.SongPosition - beat.BeatTime));
		}
	}

	public void ResetVideoCalibration(CHPlayer player)
	{
		this.Beats = Calibrator.BuildBeats();
		this.startTime = Time.realtimeSinceStartup;
		this.currentTime = Time.realtimeSinceStartup;
		this.phase = CalibrationPhase.Video;
		this.activePlayer = player;
		this.videoRenderer.Reset();
		this.latencyGraph.ClearAllSamples();
	}

	public void BeginAudioCalibrationReset(CHPlayer player)
	{
		this.Beats = Calibrator.BuildBeats();
		this.startTime = Time.realtimeSinceStartup;
		this.currentTime = Time.realtimeSinceStartup;
		this.phase = CalibrationPhase.Audio;
		this.activePlayer = player;
		this.videoRenderer.Reset();
		this.awaitingAudioSync = true;
		this.latencyGraph.ClearAllSamples();
		this.ResetAudioTimerAwaitSync();
	}

	public BeatMark FindNearestBeat()
	{
		BeatMark result = null;
		float nearestDistance = 100f;
		EnumerableRanges.ValueRangeEnumerator<BeatMark> enumerator = EnumerableRanges.EnumerateRange<BeatMark>(this.Beats, this.videoRenderer.CurrentBeatIndex, int.MaxValue).GetEnumerator();
		while (enumerator.MoveNext())
		{
			BeatMark beat = enumerator.Current;
			float distance = Math.Abs((float)beat.BeatTime - this.SongPosition);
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
		this.startText.gameObject.SetActive(true);
		int offsetMs = Mathf.CeilToInt((float)BeatTiming.AverageOffset(this.Beats) * 1000f);
		SettingsController.VideoCalibration.CurrentValue = offsetMs;
		this.startText.text = string.Format("Video Cal: {0} ms\npress green to return to the main menu, or red to try again!", offsetMs);
		this.phase = CalibrationPhase.VideoFinished;
	}

	private void FinishAudioCalibration()
	{
		this.startText.gameObject.SetActive(true);
		int offsetMs = Mathf.CeilToInt((float)BeatTiming.AverageOffset(this.Beats) * 1000f);
		this.startText.text = string.Format("Audio Cal: {0} ms\npress green to calibrate video, or red to try again!", offsetMs);
		SettingsController.AudioCalibration.CurrentValue = Mathf.CeilToInt((float)BeatTiming.AverageOffset(this.Beats) * 1000f);
		ToneGenerator.Stop();
		this.phase = CalibrationPhase.AudioFinished;
	}

	private void Update()
	{
		switch (this.phase)
		{
		case CalibrationPhase.Intro:
		{
			CHPlayer player = this.GetPlayerPressingAny();
			if (player != null)
			{
				this.BeginAudioCalibrationReset(player);
				this.startText.gameObject.SetActive(false);
				return;
			}
			break;
		}
		case CalibrationPhase.Audio:
			if (this.awaitingAudioSync)
			{
				double tonePosition = ToneGenerator.GetPosition();
				if (tonePosition == 0.0)
				{
					return;
				}
				double drift = (double)(Time.realtimeSinceStartup - this.startTime) - tonePosition;
				this.startTime += (float)drift;
				this.awaitingAudioSync = false;
			}
			this.UpdateCountdown();
			this.UpdateSongPosition();
			this.RegisterBeatTap();
			if (this.SongPosition > this.endTime)
			{
				this.FinishAudioCalibration();
				return;
			}
			break;
		case CalibrationPhase.AudioFinished:
			{
				CHPlayer player = this.GetPlayerPressingRed();
				if (player != null)
				{
					this.BeginAudioCalibrationReset(player);
					this.startText.gameObject.SetActive(false);
					return;
				}
				player = this.GetPlayerPressingGreen();
				if (player != null)
				{
					this.ResetVideoCalibration(player);
					this.startText.gameObject.SetActive(false);
					return;
				}
				break;
			}
		case CalibrationPhase.Video:
			this.UpdateSongPosition();
			this.RegisterBeatTap();
			if (this.SongPosition > this.endTime)
			{
				this.FinishVideoCalibration();
			}
			this.videoRenderer.Render();
			return;
		case CalibrationPhase.VideoFinished:
			{
				CHPlayer player = this.GetPlayerPressingRed();
				if (player != null)
				{
					this.ResetVideoCalibration(player);
					this.startText.gameObject.SetActive(false);
					return;
				}
				player = this.GetPlayerPressingGreen();
				if (player != null)
				{
					GlobalVariables.instance.ApplyFPSCap(true);
					Settings.Commit(false);
					SceneManager.LoadScene("Main Menu");
				}
				break;
			}
		}
	}
}
