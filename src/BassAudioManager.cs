/*
 * Plays songs through a native audio engine. Each song is split into stems that are loaded either
 * from files in the song folder or from pages of an encrypted archive, and every stem is added to
 * one mixer, which is wrapped in a tempo stream when a speed is applied. The single instance set
 * in Awake loads the plugins, which in turn calls InitAudio; InitAudio allocates the per-stem
 * arrays that LoadSong, SeekTo and the pitch methods index by stem. The song position is
 * positionOffset plus the mixer's own position, because pausing and seeking reset the mixer to
 * zero and move the stems instead. Fade-outs pass a pinned SyncContext through a static native
 * callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

public class BassAudioManager : MonoBehaviour
{
	/// <summary>
	/// The value is cast to int and passed to the engine's Init as the device number: Default is
	/// -1, NoOutput is 0 and DeviceN is N.
	/// </summary>
	public enum OutputDevice
	{
		Default = -1,
		NoOutput,
		Device1,
		Device2,
		Device3,
		Device4,
		Device5,
		Device6,
		Device7,
		Device8
	}

	/// <summary>
	/// InitAudio ORs this value into the init flags, so WASAPI (0) adds no flag.
	/// </summary>
	public enum OutputDriver
	{
		WASAPI = 0,
		DirectSound = 0x40000
	}

	/// <summary>
	/// OnSync invokes this with the sync handle and the mixer channel once a fade-out reaches zero
	/// volume.
	/// </summary>
	public delegate void StreamEndCallback(int handle, int channel);

	/// <summary>
	/// FadeOut pins an instance with a GCHandle and passes it as the user pointer, so the static
	/// OnSync can reach the manager and the callback.
	/// </summary>
	private class SyncContext
	{
		public BassAudioManager manager;

		public StreamEndCallback onEnd;
	}

	/// <summary>
	/// Indexed by stem in StemFileNames order, where null means no stem. LoadSong can move the
	/// rhythm stem into slot 1.
	/// </summary>
	private ArchivePage[] streams;

	/// <summary>
	/// Pitch effect handle per stem; 0 means no effect is attached.
	/// </summary>
	private int[] pitchFxHandles;

	/// <summary>
	/// Instrument that enabled pitch shift on each stem, or -1. SeekTo uses it to add lead-in, and
	/// EnableAllPitchShifts uses it to restore effects after a suspension.
	/// </summary>
	private int[] pitchShiftInstruments;

	[HideInInspector]
	public bool isSongLoaded;

	/// <summary>
	/// Set by SeekTo beyond songLength; PlaySong and ResumeSong refuse to start while it is set.
	/// </summary>
	private bool isPastEnd;

	public bool isInitialized;

	[HideInInspector]
	public SongEntry currentSong;

	[HideInInspector]
	public bool isPlaying;

	private bool isPaused;

	/// <summary>
	/// True while a fade-out slide runs, so FadeOut cannot start a second one.
	/// </summary>
	private bool isStopping;

	private bool hasMultipleStreams;

	public bool isPreviewMode;

	[HideInInspector]
	public double maxStreamLength;

	[HideInInspector]
	public double songLength;

	[HideInInspector]
	public float masterVolume;

	public static BassAudioManager instance;

	private int longestStreamHandle;

	private int mixerHandle;

	/// <summary>
	/// Stays 0 until UpdatePitchSettings copies pitchFftSize; until then the lead-in bytes are 0.
	/// </summary>
	private int fftSize;

	private int oversampling;

	/// <summary>
	/// Set in practice mode at a non-zero speed; pitch effects stay removed until a speed of 0
	/// clears it.
	/// </summary>
	private bool isPitchSuspended;

	private bool isEncrypted;

	private bool hasEndSync;

	public static string[] StemFileNames;

	public static string[] AudioExtensions;

	private static string[] PluginNames;

	/// <summary>
	/// When true, mixerHandle is a tempo stream and stems must be added to its source mixer (see
	/// GetMixerHandle).
	/// </summary>
	private bool useTempo;

	/// <summary>
	/// Seconds already played before the mixer was last reset to byte 0.
	/// </summary>
	private double positionOffset;

	/// <summary>
	/// Calls EnablePitchShift for every stem with a recorded instrument; used when
	/// UpdatePitchSettings lifts a suspension.
	/// </summary>
	public void EnableAllPitchShifts()
	{
		for (int i = 0; i < pitchShiftInstruments.Length; i++)
		{
			if (pitchShiftInstruments[i] != -1)
			{
				EnablePitchShift((Chart.Instrument2)pitchShiftInstruments[i]);
			}
		}
	}

	/// <summary>
	/// Maps buffer setting 0, 1 or 2 to a playback buffer and update period of 30/5, 150/20 or
	/// 250/25; any other value leaves the engine unchanged.
	/// </summary>
	public void ApplyBufferSettings()
	{
		switch (SettingsController.BufferSizeSetting.CurrentValue)
		{
		case 0:
			AudioEngine.SetPlaybackBufferLength(30);
			AudioEngine.SetUpdatePeriod(5);
			break;
		case 1:
			AudioEngine.SetPlaybackBufferLength(150);
			AudioEngine.SetUpdatePeriod(20);
			break;
		case 2:
			AudioEngine.SetPlaybackBufferLength(250);
			AudioEngine.SetUpdatePeriod(25);
			break;
		}
	}

	public void SetPitchShift(Chart.Instrument2 instrument, float semitones)
	{
		// A ratio already at 1 with 0 semitones requested means there is nothing to change.
		if (pitchParams.fPitchShift == 1f && semitones == 0f)
		{
			return;
		}
		StemRange range = GetStemRange(instrument);
		// Unmapped instruments keep StemRange.Empty (-1) and None maps to 99; neither has stems to
		// shift.
		if (range.FirstStem == -1 || range.FirstStem == 99)
		{
			return;
		}
		if (streams[range.FirstStem] == null)
		{
			return;
		}
		if (isPitchSuspended)
		{
			return;
		}
		// Parameters are changed only while the instrument's first stem is playing.
		PlaybackState state = AudioEngine.IsActive(streams[range.FirstStem].Handle);
		if (state != PlaybackState.Playing)
		{
			return;
		}
		if (semitones == 0f)
		{
			semitones = 1f;
		}
		else
		{
			// Semitones become a playback ratio of 2^(-s/12); for example, 12 gives 0.5 and -12
			// gives 2.
			semitones = Mathf.Pow(2f, (0f - semitones) / 12f);
		}
		// FirstStem doubles as the loop cursor, so every stem in the inclusive range that has an
		// effect gets the same ratio.
		for (; range.FirstStem <= range.LastStem; range.FirstStem++)
		{
			int fxHandle = pitchFxHandles[range.FirstStem];
			if (fxHandle != 0)
			{
				pitchParams.fPitchShift = semitones;
				if (!AudioEngine.FXSetParameters(fxHandle, pitchParams))
				{
					Debug.Log($"Bass FxSetParameters pitchshift error: {AudioEngine.LastError()}");
				}
			}
		}
	}

	/// <summary>
	/// Plugin handles are kept so StopAll can free them; initialisation on the configured output
	/// device follows at once.
	/// </summary>
	public void LoadPlugins()
	{
		string directoryName = PathUtility.GetPluginDirectory();
		foreach (string pluginName in PluginNames)
		{
			int pluginHandle = AudioEngine.PluginLoad(Path.Combine(directoryName, pluginName));
			pluginHandles.Add(pluginHandle);
		}
		InitAudio((OutputDevice)SettingsController.OutputDeviceSetting.CurrentValue);
	}

	public void SetMainVolume(int volumePercent = -1)
	{
		// Global stream volume is the volume setting times the percent, which defaults to 100; for
		// example, a setting of 80 gives 8000.
		AudioEngine.Configure(Configuration.GlobalStreamVolume, SettingsController.VolumeSetting.CurrentValue * ((volumePercent != -1) ? volumePercent : 100));
	}

	public float ScaleVolume(float volume)
	{
		return SettingsController.VolumeSetting.GetFloatPercent * volume;
	}

	/// <summary>
	/// With resetInstruments false the instrument records survive, so EnableAllPitchShifts can
	/// restore the effects later.
	/// </summary>
	private void RemovePitchShifts(bool resetInstruments = false)
	{
		for (int i = 0; i < pitchFxHandles.Length; i++)
		{
			if (pitchFxHandles[i] != 0)
			{
				RemovePitchShift(streams[i].Handle, i);
				if (resetInstruments)
				{
					pitchShiftInstruments[i] = -1;
				}
			}
		}
	}

	public void FadeOutSong()
	{
		if (isPlaying)
		{
			FadeOut(OnFadeOutEnd);
		}
	}

	/// <summary>
	/// Frees the engine and plugins, then loads them again, which re-runs InitAudio.
	/// </summary>
	public void ReloadBass()
	{
		StopAll();
		LoadPlugins();
	}

	public void SetTempo(float speed)
	{
		// When useTempo is set, mixerHandle is the tempo stream itself; the speed is then passed
		// on so practice mode can suspend pitch shifting.
		AudioEngine.ChannelSetAttribute(mixerHandle, ChannelAttribute.Tempo, speed);
		UpdatePitchSettings(speed);
	}

	private void OnFadeOutEnd(int handle, int channel)
	{
		isPlaying = false;
	}

	/// <summary>
	/// Converts fftSize samples to seconds at the stem's frequency, then to bytes; 2048 at 48000 Hz
	/// is about 0.043 s. SeekTo and EnablePitchShift place pitch-shifted stems this far ahead.
	/// </summary>
	public long GetLeadInBytes(int handle)
	{
		return AudioEngine.ChannelSeconds2Bytes(handle, (double)fftSize / AudioEngine.ChannelGetInfo(handle).GetFrequency());
	}

	/// <summary>
	/// A tempo stream pulls from a decoding source mixer, so channels must be added to that source
	/// instead.
	/// </summary>
	private int GetMixerHandle()
	{
		if (!useTempo)
		{
			return mixerHandle;
		}
		return BassFx.TempoGetSource(mixerHandle);
	}

	/// <summary>
	/// Maps an instrument to an inclusive range of stem indices. Vocals cover 3–5 and drums cover
	/// 6–10; index 12 ("song") is never covered, and None gives 99, which lies past the array.
	/// </summary>
	private static StemRange GetStemRange(Chart.Instrument2 instrument)
	{
		StemRange result = StemRange.Empty;
		switch (instrument)
		{
		case Chart.Instrument2.Guitar:
		case Chart.Instrument2.GuitarCoop:
		case Chart.Instrument2.GHLGuitar:
		case Chart.Instrument2.GHLGuitarCoop:
			result.FirstStem = (result.LastStem = 0);
			break;
		case Chart.Instrument2.Bass:
		case Chart.Instrument2.GHLBass:
			result.FirstStem = (result.LastStem = 1);
			break;
		case Chart.Instrument2.Rhythm:
		case Chart.Instrument2.GHLRhythm:
			result.FirstStem = (result.LastStem = 2);
			break;
		case Chart.Instrument2.Vocals:
			result.FirstStem = 3;
			result.LastStem = 5;
			break;
		case Chart.Instrument2.Drums:
		case Chart.Instrument2.ProDrums:
			result.FirstStem = 6;
			result.LastStem = 10;
			break;
		case Chart.Instrument2.Keys:
			result.FirstStem = (result.LastStem = 11);
			break;
		case Chart.Instrument2.Crowd:
			result.FirstStem = (result.LastStem = 13);
			break;
		case Chart.Instrument2.None:
			result.FirstStem = (result.LastStem = 99);
			break;
		}
		return result;
	}

	public void SeekTo(float time)
	{
		if (!isSongLoaded)
		{
			return;
		}
		// PauseSong calls back into SeekTo with the old position after setting isPaused, so the
		// mixer gets reset either way before the new time is applied.
		if (!isPaused)
		{
			PauseSong();
		}
		else
		{
			AudioEngine.ChannelSetPosition(mixerHandle, 0L, PositionMode.Bytes);
		}
		if (time < 0f)
		{
			time = 0f;
		}
		// Past the end, only isPastEnd is set; the stems keep their positions and playback refuses
		// to start.
		if (time > songLength)
		{
			isPastEnd = true;
			return;
		}
		isPastEnd = false;
		positionOffset = time;
		for (int i = 0; i < streams.Length; i++)
		{
			if (streams[i] == null)
			{
				continue;
			}
			long length = AudioEngine.ChannelGetLength(streams[i].Handle, PositionMode.Bytes);
			long position = AudioEngine.ChannelSeconds2Bytes(streams[i].Handle, time);
			// A stem shorter than the target time is left where it is.
			if (position < length)
			{
				if (pitchShiftInstruments[i] != -1 && !isPitchSuspended)
				{
					position += GetLeadInBytes(streams[i].Handle);
				}
				BassMix.SetPosition(streams[i].Handle, position, PositionMode.Bytes);
			}
		}
	}

	public void SetInstrumentVolume(Chart.Instrument2 instrument, bool unmuted, float mutedVolume = -1f)
	{
		// Muting works only with more than one stem and with mute-on-miss enabled. None gives 99,
		// which SetStreamVolume ignores.
		if (!HasMultipleStreams || !SettingsController.MuteOnMiss)
		{
			return;
		}
		StemRange range = GetStemRange(instrument);
		if (range.FirstStem == -1)
		{
			return;
		}
		for (; range.FirstStem <= range.LastStem; range.FirstStem++)
		{
			SetStreamVolume(range.FirstStem, unmuted, mutedVolume);
		}
		// Muting also resets the instrument's pitch ratio to 1.
		if (!unmuted)
		{
			instance.SetPitchShift(instrument, 0f);
		}
	}

	/// <summary>
	/// Picks a drum stem index (6–10) from the part value and the hit type. For example, part 4
	/// with a tom gives 9, part 2 with a snare gives 8, and any kick gives 7 for parts 2–4; part 1
	/// and unknown parts give 6.
	/// </summary>
	public static int GetFxIdForPart(int part, bool isTom, bool isCymbal, bool isKick, bool isSnare)
	{
		switch (part)
		{
		case 1:
			return 6;
		case 2:
			if (isKick)
			{
				return 7;
			}
			return 8;
		case 3:
			if (isKick)
			{
				return 7;
			}
			if (isSnare)
			{
				return 8;
			}
			return 9;
		case 4:
			if (isKick)
			{
				return 7;
			}
			if (isSnare)
			{
				return 8;
			}
			if (isTom)
			{
				return 9;
			}
			if (isCymbal)
			{
				return 10;
			}
			return 6;
		default:
			return 6;
		}
	}

	/// <summary>
	/// Counts the loaded stems with a non-zero handle in the instrument's range; unmapped
	/// instruments and None count 0.
	/// </summary>
	public int CountActiveStreams(Chart.Instrument2 instrument)
	{
		StemRange range = GetStemRange(instrument);
		if (range.FirstStem == -1 || range.FirstStem == 99)
		{
			return 0;
		}
		int count = 0;
		for (int i = range.FirstStem; i <= range.LastStem; i++)
		{
			if (streams[i] != null && streams[i].Handle != 0)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Order matters: sound effects and the song are released before the plugins and the engine
	/// itself are freed.
	/// </summary>
	public void StopAll()
	{
		GameAudioManager.Unload();
		UnloadSong();
		foreach (int pluginHandle in pluginHandles)
		{
			AudioEngine.PluginFree(pluginHandle);
		}
		AudioEngine.Free();
		isInitialized = false;
	}

	public void StartPreview()
	{
		// The mixer starts silent and slides to the preview volume over 2000 ms; the later OnSync
		// ignores this slide because the volume does not end at 0.
		if (isSongLoaded)
		{
			AudioEngine.ChannelSetAttribute(mixerHandle, ChannelAttribute.Volume, 0f);
			AudioEngine.ChannelSlideAttribute(mixerHandle, ChannelAttribute.Volume, SettingsController.PreviewVolumeSetting.GetFloatPercent, 2000, false);
			ResumeSong(applyVolume: true);
			isPreviewMode = true;
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		// Acts only in preview mode, and only when both focus settings are on.
		if (SettingsController.PauseOnFocusLoss && SettingsController.ResumeOnFocus && isPreviewMode)
		{
			if (hasFocus)
			{
				ResumeSong(applyVolume: false);
			}
			else
			{
				PauseSong();
			}
		}
	}

	public double GetPosition()
	{
		if (isSongLoaded)
		{
			long bytes = AudioEngine.ChannelGetPosition(mixerHandle, PositionMode.Bytes);
			// Mixer bytes are converted to seconds and added to positionOffset, because the mixer
			// restarts at 0 after each pause or seek.
			return AudioEngine.ChannelBytes2Seconds(mixerHandle, bytes) + positionOffset;
		}
		return 0.0;
	}

	/// <summary>
	/// The FxFreeSource flag ties the source to the tempo stream. Click prevention is turned on for
	/// tempo changes.
	/// </summary>
	private int CreateTempoStream(int sourceHandle, float tempo)
	{
		int tempoHandle = BassFx.TempoCreate(sourceHandle, SampleFlags.FxFreeSource);
		AudioEngine.ChannelSetAttribute(tempoHandle, ChannelAttribute.Tempo, tempo);
		AudioEngine.ChannelSetAttribute(tempoHandle, ChannelAttribute.TempoPreventClick, 1f);
		return tempoHandle;
	}

	private void OnApplicationQuit()
	{
		StopAll();
		if (SongLibrary.AllSongs != null)
		{
			foreach (SongEntry song in SongLibrary.AllSongs)
			{
				song.songEnc?.Dispose();
				song.songEnc = null;
			}
		}
		// Runs only after every song's encrypted data has been disposed and released.
		GC.Collect();
	}

	public void PlaySong(bool applyVolume = true)
	{
		if (!isSongLoaded || isPastEnd)
		{
			return;
		}
		if (applyVolume)
		{
			SetMainVolume();
			SetAllVolumes();
		}
		AudioEngine.ChannelPlay(mixerHandle, true);
		isPlaying = true;
		isStopping = false;
		isPaused = false;
	}

	/// <summary>
	/// Sets the device buffer and device period for buffer setting 0, 1 or 2 (10/5, 20/20 or
	/// 50/25). InitAudio calls it before Init.
	/// </summary>
	public void ApplyLatencySettings()
	{
		switch (SettingsController.BufferSizeSetting.CurrentValue)
		{
		case 0:
			AudioEngine.SetDeviceBufferLength(10);
			AudioEngine.Configure(Configuration.DevicePeriod, 5);
			break;
		case 1:
			AudioEngine.SetDeviceBufferLength(20);
			AudioEngine.Configure(Configuration.DevicePeriod, 20);
			break;
		case 2:
			AudioEngine.SetDeviceBufferLength(50);
			AudioEngine.Configure(Configuration.DevicePeriod, 25);
			break;
		}
	}

	private int pitchFftSize = 2048;

	private int pitchOversampling = 32;

	/// <summary>
	/// Maps a channel handle to its pinned SyncContext pointer; OnSync or UnloadSong frees the
	/// pointer and removes the entry.
	/// </summary>
	private Dictionary<int, IntPtr> syncHandles = new Dictionary<int, IntPtr>();

	/// <summary>
	/// Held in a static field so the delegate passed to native code stays reachable for as long as
	/// syncs exist.
	/// </summary>
	private static SyncProc syncCallback = new SyncProc(OnSync);

	private List<int> pluginHandles = new List<int>();

	private PitchShiftParameters pitchParams = new PitchShiftParameters();

	public void InitAudio(OutputDevice device = OutputDevice.Default)
	{
		Debug.Log($"Bass: {AudioEngine.GetVersion()} BassFx: {BassFx.GetVersion()} BassMix: {BassMix.GetVersion()}");
		AudioEngine.Configure(Configuration.IncludeDefaultDevice, true);
		AudioEngine.Configure(Configuration.FloatDSP, true);
		AudioEngine.Configure(Configuration.AsyncFileBufferLength, 10000000);
		AudioEngine.Configure(Configuration.TruePlayPosition, 2);
		ApplyLatencySettings();
		Debug.Log(GetOutputDriver(SettingsController.AudioDriverSetting.CurrentValue));
		// Initialises at 48000 Hz with the latency flag plus the driver flag. On failure the error
		// is logged and isInitialized stays false, but the arrays below are still allocated.
		if (!AudioEngine.Init((int)device, 48000, DeviceInitFlags.Latency | (DeviceInitFlags)GetOutputDriver(SettingsController.AudioDriverSetting.CurrentValue), IntPtr.Zero, IntPtr.Zero))
		{
			Debug.Log(AudioEngine.LastError());
		}
		else
		{
			isInitialized = true;
		}
		ApplyBufferSettings();
		// All per-stem arrays are sized to StemFileNames (14); calling this again discards any
		// loaded stream references.
		pitchFxHandles = new int[StemFileNames.Length];
		pitchShiftInstruments = new int[StemFileNames.Length];
		for (int i = 0; i < pitchShiftInstruments.Length; i++)
		{
			pitchShiftInstruments[i] = -1;
		}
		streams = new ArchivePage[StemFileNames.Length];
		GameAudioManager.Initialize();
		ApplySampleVolume();
		SetMainVolume();
	}

	public void SetAllVolumes(int volumePercent = -1)
	{
		if (!isSongLoaded)
		{
			return;
		}
		for (int i = 0; i < streams.Length; i++)
		{
			if (streams[i] != null)
			{
				// Each stem uses its own setting unless a uniform percent is given; for example,
				// 20 gives 0.2.
				float volume = ((volumePercent == -1) ? SettingsController.StemVolumeSettings[i].GetFloatPercent : (volumePercent / 100f));
				// Encrypted tracks never go below 0.325, so 0.2 becomes 0.325.
				if (GlobalVariables.instance.trackMetaData.isEnc && volume < 0.325f)
				{
					volume = 0.325f;
				}
				AudioEngine.ChannelSetAttribute(streams[i].Handle, ChannelAttribute.Volume, volume);
			}
		}
	}

	public void PlaySound(SoundID soundId, short variation = 0)
	{
		PlaySoundInternal(soundId, variation, SettingsController.SoundEffectVolume.GetFloatPercent);
	}

	private void UpdatePitchSettings(float speed)
	{
		// In practice mode any non-zero speed removes the effects but keeps the instrument
		// records.
		if (GlobalVariables.instance.isPracticeEnabled && speed != 0f)
		{
			RemovePitchShifts();
			isPitchSuspended = true;
			return;
		}
		if (GlobalVariables.instance.isPracticeEnabled && speed == 0f && isPitchSuspended)
		{
			// The flag is cleared before re-enabling because EnablePitchShift calls this method
			// again with 0; otherwise the effects would be suspended again.
			isPitchSuspended = false;
			EnableAllPitchShifts();
		}
		// The FFT parameters are copied only the first time, which also makes fftSize non-zero for
		// the lead-in.
		if (fftSize != pitchFftSize)
		{
			fftSize = pitchFftSize;
			oversampling = pitchOversampling;
			pitchParams.lFFTsize = fftSize;
			pitchParams.lOsamp = oversampling;
			pitchParams.lChannel = FXChannelFlags.All;
		}
	}

	public void ResumeSong(bool applyVolume = true)
	{
		if (!isSongLoaded || isPastEnd)
		{
			return;
		}
		if (applyVolume)
		{
			SetMainVolume();
			SetAllVolumes();
		}
		AudioEngine.ChannelPlay(mixerHandle, true);
		isPlaying = true;
		isStopping = false;
		isPaused = false;
	}

	private void ApplySampleVolume()
	{
		AudioEngine.Configure(Configuration.GlobalSampleVolume, 10000);
	}

	public long GetStreamOffsetBytes(int handle)
	{
		return AudioEngine.ChannelSeconds2Bytes(handle, (double)fftSize / AudioEngine.ChannelGetInfo(handle).GetFrequency());
	}

	private void CreateMixer(int tempo = int.MinValue)
	{
		// int.MinValue means no tempo. With a tempo, the mixer is created as a decoding stream so
		// the tempo stream can pull from it; a speed setting of 120 gives a tempo of 20. Either
		// way the mixer is stereo, 48000 Hz, float.
		mixerHandle = ((tempo != int.MinValue) ? CreateTempoStream(BassMix.CreateMixerStream(48000, 2, SampleFlags.Decode | SampleFlags.Float), tempo) : BassMix.CreateMixerStream(48000, 2, SampleFlags.Float));
		AudioEngine.ChannelSetAttribute(mixerHandle, ChannelAttribute.MixerThreads, 2f);
	}

	public void PauseSong()
	{
		if (isSongLoaded && !isPaused)
		{
			// Captures the full position before the mixer is reset to byte 0; SeekTo then moves
			// each stem to it, so a resume continues from there.
			positionOffset = GetPosition();
			AudioEngine.ChannelPause(mixerHandle);
			AudioEngine.ChannelSetPosition(mixerHandle, 0L, PositionMode.Bytes);
			isPaused = true;
			isPlaying = false;
			SeekTo((float)positionOffset);
		}
	}

	public void SetStreamVolume(int stemIndex, bool unmuted, float mutedVolume = -1f)
	{
		if (!HasMultipleStreams || !SettingsController.MuteOnMiss || stemIndex == -1 || stemIndex == 99)
		{
			return;
		}
		if (streams[stemIndex] == null)
		{
			return;
		}
		int handle = streams[stemIndex].Handle;
		// A mutedVolume of -1 means the mute setting is used. It is capped at the stem volume: a
		// stem at 0.6 with mute at 0.8 mutes to 0.6.
		mutedVolume = ((mutedVolume == -1f) ? SettingsController.MuteVolumeSetting.GetFloatPercent : mutedVolume);
		float stemVolume = SettingsController.StemVolumeSettings[stemIndex].GetFloatPercent;
		if (mutedVolume > stemVolume)
		{
			mutedVolume = stemVolume;
		}
		float volume = (unmuted ? stemVolume : mutedVolume);
		if (GlobalVariables.instance.trackMetaData.isEnc && volume < 0.325f)
		{
			volume = 0.325f;
		}
		if (handle != 0)
		{
			AudioEngine.ChannelSetAttribute(handle, ChannelAttribute.Volume, volume);
		}
	}

	/// <summary>
	/// Static and marked for AOT so native code can call it; the manager is recovered from the
	/// GCHandle in user.
	/// </summary>
	[MonoPInvokeCallback(typeof(SyncProc))]
	private static void OnSync(int handle, int channel, int data, IntPtr user)
	{
		GCHandle contextHandle = GCHandle.FromIntPtr(user);
		SyncContext syncContext = (SyncContext)contextHandle.Target;
		AudioEngine.ChannelGetAttribute(channel, ChannelAttribute.Volume, out float volume);
		// Cleanup runs only when data has bit 2 set and the volume is 0, so slides that end at a
		// non-zero volume leave the sync installed.
		if ((data & 2) == 2 && volume == 0f)
		{
			syncContext.manager.isStopping = false;
			syncContext.manager.isPlaying = false;
			syncContext.onEnd?.Invoke(handle, channel);
			AudioEngine.ChannelRemoveSync(channel, handle);
			syncContext.manager.syncHandles.Remove(channel);
			contextHandle.Free();
			syncContext.manager.hasEndSync = false;
		}
	}

	private void StopChannel(int handle)
	{
		AudioEngine.ChannelStop(handle);
	}

	public void FadeOutPlayback()
	{
		if (isPlaying)
		{
			FadeOut(OnFadeOutEnd);
		}
	}

	public void Unload()
	{
		UnloadSong();
	}

	private static double GetStreamLength(int sourceHandle)
	{
		long length = AudioEngine.ChannelGetLength(sourceHandle, PositionMode.Bytes);
		return AudioEngine.ChannelBytes2Seconds(sourceHandle, length);
	}

	public void PlaySoundExternal(SoundID soundId)
	{
		PlaySoundInternal(soundId, 0, SettingsController.ExternalSoundVolume.GetFloatPercent);
	}

	/// <summary>
	/// Clears all song state first; later calls with nothing loaded return immediately.
	/// </summary>
	private void UnloadSong()
	{
		if (!isSongLoaded)
		{
			return;
		}
		isSongLoaded = false;
		isPreviewMode = false;
		isPlaying = false;
		isPaused = false;
		isPastEnd = false;
		isStopping = false;
		isEncrypted = false;
		hasEndSync = false;
		positionOffset = 0.0;
		// The chained assignment sets longestStreamHandle, maxStreamLength and songLength to 0.
		songLength = (maxStreamLength = (longestStreamHandle = 0));
		StopChannel(mixerHandle);
		AudioEngine.StreamFree(mixerHandle);
		// The mixer's fade sync context, if one is still pending, has to be freed here because
		// OnSync will no longer fire.
		if (syncHandles.TryGetValue(mixerHandle, out var syncHandle))
		{
			GCHandle.FromIntPtr(syncHandle).Free();
			syncHandles.Remove(mixerHandle);
		}
		// isSongLoaded is already false here, so RemovePitchShift positions stems using
		// GetPosition's result of 0.
		RemovePitchShifts(resetInstruments: true);
		for (int i = 0; i < streams.Length; i++)
		{
			if (streams[i] != null)
			{
				AudioEngine.StreamFree(streams[i].Handle);
				if (syncHandles.TryGetValue(streams[i].Handle, out var streamSyncHandle))
				{
					GCHandle.FromIntPtr(streamSyncHandle).Free();
					syncHandles.Remove(streams[i].Handle);
				}
				streams[i].Dispose();
				streams[i] = null;
			}
		}
	}

	public void PlaySoundInternal(SoundID soundId, short variation = 0, float volume = 100f)
	{
		SoundEffect soundEffect = GameAudioManager.GetSoundEffect(soundId, variation);
		int sampleHandle = soundEffect.sampleHandle;
		if (sampleHandle != 0)
		{
			int channel = AudioEngine.SampleGetChannel(sampleHandle, false);
			// The final volume is the volume setting fraction times the effect's volume times the
			// given volume; for example, 0.8 × 0.5 × 1 = 0.4.
			AudioEngine.ChannelSetAttribute(channel, ChannelAttribute.Volume, ScaleVolume(soundEffect.volume * volume));
			AudioEngine.ChannelPlay(channel, false);
		}
	}

	private void RemovePitchShift(int handle, int stemIndex)
	{
		AudioEngine.ChannelRemoveFX(handle, pitchFxHandles[stemIndex]);
		// Moves the stem back to the song position without lead-in, since it no longer has the
		// effect.
		BassMix.SetPosition(handle, AudioEngine.ChannelSeconds2Bytes(handle, GetPosition()), PositionMode.Bytes);
		pitchFxHandles[stemIndex] = 0;
	}

	public bool HasMultipleStreams
	{
		get
		{
			return hasMultipleStreams;
		}
		private set
		{
			hasMultipleStreams = value;
		}
	}

	static BassAudioManager()
	{
		// The index order defines the stem indices used by GetStemRange; "song" is 12 and "crowd",
		// the last, is 13.
		StemFileNames = new string[14]
		{
			"guitar", "bass", "rhythm", "vocals", "vocals_1", "vocals_2", "drums", "drums_1", "drums_2", "drums_3",
			"drums_4", "keys", "song", "crowd"
		};
		AudioExtensions = new string[4] { ".ogg", ".mp3", ".wav", ".opus" };
		PluginNames = new string[1] { "bassopus" };
	}

	public void EnablePitchShift(Chart.Instrument2 instrument)
	{
		// Called with 0 so the FFT parameters are in place and any practice suspension is lifted
		// before the effect is attached.
		UpdatePitchSettings(0f);
		StemRange range = GetStemRange(instrument);
		// Requires the instrument's first stem to exist and be playing.
		if (range.FirstStem == -1 || range.FirstStem == 99 || streams[range.FirstStem] == null || AudioEngine.IsActive(streams[range.FirstStem].Handle) != PlaybackState.Playing)
		{
			return;
		}
		for (; range.FirstStem <= range.LastStem; range.FirstStem++)
		{
			int handle = (streams[range.FirstStem] != null) ? streams[range.FirstStem].Handle : 0;
			if (handle != 0)
			{
				pitchFxHandles[range.FirstStem] = AudioEngine.ChannelSetFX(handle, EffectType.PitchShift, 1);
				int fxHandle = pitchFxHandles[range.FirstStem];
				if (fxHandle == 0)
				{
					Debug.Log($"Bass SetFx pitchshift error: {AudioEngine.LastError()}");
				}
				pitchParams.fPitchShift = 1f;
				if (!AudioEngine.FXSetParameters(fxHandle, pitchParams))
				{
					Debug.Log($"Bass FxSetParameters pitchshift error: {AudioEngine.LastError()}");
				}
				pitchShiftInstruments[range.FirstStem] = (int)instrument;
				// The stem is pushed ahead of the song position by the lead-in, matching what
				// SeekTo does for pitch-shifted stems.
				BassMix.SetPosition(handle, AudioEngine.ChannelSeconds2Bytes(handle, GetPosition()) + GetLeadInBytes(handle), PositionMode.Bytes);
			}
		}
	}

	public int GetLatency()
	{
		BassInfo info = default(BassInfo);
		AudioEngine.GetInfo(ref info);
		return info.GetLatency();
	}

	/// <summary>
	/// Slides the mixer to silence over 1000 ms. The end callback is registered only when no fade
	/// sync exists yet; if ChannelSetSync fails, the context is freed and the fade runs without a
	/// callback.
	/// </summary>
	public void FadeOut(StreamEndCallback onEnd = null)
	{
		if (!isSongLoaded || !isPlaying || isStopping)
		{
			return;
		}
		if (!hasEndSync)
		{
			GCHandle contextHandle = GCHandle.Alloc(new SyncContext
			{
				manager = this,
				onEnd = onEnd
			});
			if (AudioEngine.ChannelSetSync(mixerHandle, SyncFlags.Slided, 0L, syncCallback, GCHandle.ToIntPtr(contextHandle)) != 0)
			{
				syncHandles.Add(mixerHandle, GCHandle.ToIntPtr(contextHandle));
				hasEndSync = true;
			}
			else
			{
				contextHandle.Free();
			}
		}
		AudioEngine.ChannelSlideAttribute(mixerHandle, ChannelAttribute.Volume, 0f, 1000, false);
		isStopping = true;
	}

	public void PlaySoundDefault(SoundID soundId)
	{
		PlaySoundInternal(soundId, 0, SettingsController.ExternalSoundVolume.GetFloatPercent);
	}

	public void PlayPreview(SongEntry songEntry)
	{
		UnloadSong();
		// A dedicated preview file, if present, is played on its own; otherwise the full song is
		// loaded without the crowd stem.
		string previewPath = PathUtility.FindAudioFile(Path.Combine(songEntry.folderPath, "preview"), AudioExtensions, -1);
		hasEndSync = false;
		float startTime;
		if (previewPath == null)
		{
			LoadSong(songEntry, !SettingsController.SongSpeedSetting.IsPresetValue, Chart.Instrument2.Crowd, Chart.Instrument2.None);
			startTime = songEntry.previewStart;
			// previewStart is in milliseconds, with -1 meaning 20 s; for example, 45000 gives 45
			// s. Songs shorter than 20 s start at 0.
			startTime = ((startTime == -1f) ? 20f : (startTime / 1000f));
			if (maxStreamLength < 20.0)
			{
				startTime = 0f;
			}
		}
		else
		{
			// The preview file always goes through a tempo mixer set from the speed setting.
			CreateMixer(SettingsController.SongSpeedSetting.CurrentValue - 100);
			useTempo = true;
			streams[0] = MappedPage.FromFile(previewPath);
			streams[0].CreateStream();
			if (streams[0].Handle == 0)
			{
				streams[0].Dispose();
				return;
			}
			BassMix.MixerAddChannel(GetMixerHandle(), streams[0].Handle, SampleFlags.Default);
			longestStreamHandle = streams[0].Handle;
			startTime = 0f;
			maxStreamLength = GetStreamLength(streams[0].Handle);
		}
		isSongLoaded = true;
		isPastEnd = false;
		SeekTo(startTime);
		StartPreview();
	}

	public int GetOutputLatency()
	{
		BassInfo info = default(BassInfo);
		AudioEngine.GetInfo(ref info);
		return info.GetLatency();
	}

	/// <summary>
	/// Unknown driver indices fall back to WASAPI.
	/// </summary>
	public static OutputDriver GetOutputDriver(int driverIndex)
	{
		return driverIndex switch
		{
			0 => OutputDriver.WASAPI, 
			1 => OutputDriver.DirectSound, 
			_ => OutputDriver.WASAPI, 
		};
	}

	public void PlaySoundWithOffset(SoundID soundId, short variation = 0)
	{
		PlaySoundInternal(soundId, variation, SettingsController.SoundEffectVolume.GetFloatPercent);
	}

	private void Awake()
	{
		// Later copies destroy only this component, leaving the first instance in charge.
		if (instance != null)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		instance = this;
		LoadPlugins();
		UnityEngine.Object.DontDestroyOnLoad(this);
	}

	public string GetDeviceName(int device)
	{
		DeviceInfo info = default(DeviceInfo);
		AudioEngine.GetDeviceInfo(device, ref info);
		return info.GetName();
	}

	public void LoadSong(SongEntry songEntry, bool applyTempo, Chart.Instrument2 excludedInstrument = Chart.Instrument2.None, Chart.Instrument2 excludedInstrument2 = Chart.Instrument2.None)
	{
		UnloadSong();
		// When the first exclusion includes the Song flag, it becomes Crowd, or None if Crowd is
		// also set.
		if ((excludedInstrument & Chart.Instrument2.Song) != 0)
		{
			excludedInstrument = (excludedInstrument & Chart.Instrument2.Crowd) != 0 ? Chart.Instrument2.None : Chart.Instrument2.Crowd;
		}
		isEncrypted = songEntry.isEnc;
		if (!isEncrypted && !Directory.Exists(songEntry.folderPath))
		{
			return;
		}
		int streamCount = 0;
		HasMultipleStreams = false;
		isPastEnd = false;
		useTempo = applyTempo;
		StemRange excludedRange = GetStemRange(excludedInstrument);
		StemRange excludedRange2 = GetStemRange(excludedInstrument2);
		CreateMixer((!useTempo) ? int.MinValue : (SettingsController.SongSpeedSetting.CurrentValue - 100));
		for (int i = 0; i < streams.Length; i++)
		{
			// Stems inside either excluded inclusive range are skipped; a range starting at 99
			// excludes nothing.
			if ((i >= excludedRange.FirstStem && i <= excludedRange.LastStem) || (i >= excludedRange2.FirstStem && i <= excludedRange2.LastStem))
			{
				continue;
			}
			if (isEncrypted)
			{
				// Every archive page whose StemIndex matches gets a stream; the last one with a
				// valid handle fills the slot.
				foreach (ArchivePage page in songEntry.songEnc.Pages)
				{
					if (page.StemIndex == i)
					{
						page.CreateStream();
						if (page.Handle != 0)
						{
							streams[i] = page;
						}
					}
				}
			}
			else
			{
				string path = PathUtility.FindAudioFile(Path.Combine(songEntry.folderPath, StemFileNames[i]), AudioExtensions, -1);
				if (path == null)
				{
					continue;
				}
				streams[i] = MappedPage.FromFile(path);
				if (streams[i] == null)
				{
					continue;
				}
				streams[i].CreateStream();
				if (streams[i].Handle == 0)
				{
					streams[i].Dispose();
					streams[i] = null;
					continue;
				}
			}
			if (streams[i] == null)
			{
				continue;
			}
			// Every stem except the last index (crowd) counts toward HasMultipleStreams.
			if (i < StemFileNames.Length - 1)
			{
				streamCount++;
			}
			double streamLength = GetStreamLength(streams[i].Handle);
			// The longest stem's length becomes songLength, which SeekTo uses as the end limit.
			if (streamLength > maxStreamLength)
			{
				longestStreamHandle = streams[i].Handle;
				maxStreamLength = streamLength;
			}
			BassMix.MixerAddChannel(GetMixerHandle(), streams[i].Handle, SampleFlags.Default);
		}
		// With no bass stem, the rhythm stem moves into slot 1, so bass volume and pitch calls act
		// on it. Both stems are already in the mixer.
		if (streams[1] == null)
		{
			streams[1] = streams[2];
			streams[2] = null;
		}
		if (streamCount > 1)
		{
			HasMultipleStreams = true;
		}
		isSongLoaded = true;
		songLength = maxStreamLength;
	}
}
