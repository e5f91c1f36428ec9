/*
 * Loads and holds the game's sound effects: a fixed array of named effects indexed by SoundID,
 * plus, for each drum, lists of freestyle sample groups found on disk. Initialize must run before
 * GetSoundEffect. It fills the array, scans the freestyle folders into the eight group lists, and
 * builds one velocity-to-sample selector for each freestyle SoundID. GetSoundEffect serves IDs
 * below FreestyleSnare straight from the array and hands the others to their selector. Unload
 * frees the sample handles and clears the flag and the array, so Initialize can run again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GameAudioManager
{
	private static SoundEffect[] soundEffects;

	private static Dictionary<SoundID, Func<short, SoundEffect>> freestyleSelectors;

	private static bool initialized;

	private static List<SoundVariantGroup> snareGroups;

	private static List<SoundVariantGroup> kickGroups;

	private static List<SoundVariantGroup> tom1Groups;

	private static List<SoundVariantGroup> tom2Groups;

	private static List<SoundVariantGroup> tom3Groups;

	private static List<SoundVariantGroup> hihatGroups;

	private static List<SoundVariantGroup> rideGroups;

	private static List<SoundVariantGroup> crashGroups;

	public static SoundEffect GetSoundEffect(SoundID soundId, short velocity = 0)
	{
		// This relies on enum values below FreestyleSnare matching the array slots that Initialize
		// fills, so reordering either breaks the lookup.
		if (soundId < SoundID.FreestyleSnare)
		{
			return soundEffects[(int)soundId];
		}
		// Velocity matters only on this path. An ID at or above FreestyleSnare that has no
		// selector throws KeyNotFoundException.
		return freestyleSelectors[soundId](velocity);
	}

	public static void PlayRandomFreestyleSound()
	{
		// The int overload of Range excludes its upper bound, so this picks 5 to 9, the IDs whose
		// slots hold the five bad_note effects.
		SoundID sound = (SoundID)UnityEngine.Random.Range(5, 10);
		BassAudioManager.instance.PlaySoundExternal(sound);
	}

	public static void PlaySound(SoundID sound)
	{
		if (sound != SoundID.None)
		{
			BassAudioManager.instance.PlaySoundExternal(sound);
		}
	}

	public static void Initialize()
	{
		// A repeated call returns quietly. The next check catches an array that exists while the
		// flag is false.
		if (initialized)
		{
			return;
		}
		if (soundEffects != null)
		{
			Debug.LogError("Tried to initialize the already initialized sound effects!");
			return;
		}
		// The array is one slot shorter than the enum's name count. Slots 0 to 16 are then filled
		// by hand.
		soundEffects = new SoundEffect[Enum.GetNames(typeof(SoundID)).Length - 1];
		soundEffects[0] = new SoundEffect("notes_ripple_up_01", 1f, 1);
		soundEffects[1] = new SoundEffect("sp_awarded", 0.5f, 4);
		soundEffects[2] = new SoundEffect("star_available", 0.5f, 4);
		soundEffects[3] = new SoundEffect("star_deployed", 0.2f, 4);
		soundEffects[4] = new SoundEffect("star_release", 0.5f, 4);
		soundEffects[5] = new SoundEffect("bad_note1", 0.5f, 4);
		soundEffects[6] = new SoundEffect("bad_note2", 0.5f, 4);
		soundEffects[7] = new SoundEffect("bad_note3", 0.5f, 4);
		soundEffects[8] = new SoundEffect("bad_note4", 0.5f, 4);
		soundEffects[9] = new SoundEffect("bad_note5", 0.5f, 4);
		soundEffects[10] = new SoundEffect("ui_lose_multiplier", 0.7f, 4);
		soundEffects[11] = new SoundEffect("ui_rewind_highway_sound", 1f, 4);
		soundEffects[12] = new SoundEffect("gh3_sudden_death", 1f, 1);
		soundEffects[13] = new SoundEffect("UIScrollUp", 1f, 32);
		soundEffects[14] = new SoundEffect("UIScrollDown", 1f, 32);
		soundEffects[15] = new SoundEffect("UIConfirm", 1f, 32);
		soundEffects[16] = new SoundEffect("UICancel", 1f, 32);
		snareGroups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Snare", snareGroups);
		kickGroups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Kick", kickGroups);
		tom1Groups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Tom1", tom1Groups);
		tom2Groups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Tom2", tom2Groups);
		tom3Groups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Tom3", tom3Groups);
		hihatGroups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Hihat", hihatGroups);
		rideGroups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Ride", rideGroups);
		crashGroups = new List<SoundVariantGroup>();
		LoadFreestyleGroup("Crash", crashGroups);
		freestyleSelectors = new Dictionary<SoundID, Func<short, SoundEffect>>();
		freestyleSelectors[SoundID.FreestyleSnare] = CreateVariantSelector(snareGroups);
		freestyleSelectors[SoundID.FreestyleKick] = CreateVariantSelector(kickGroups);
		freestyleSelectors[SoundID.FreestyleTom1] = CreateVariantSelector(tom1Groups);
		freestyleSelectors[SoundID.FreestyleTom2] = CreateVariantSelector(tom2Groups);
		freestyleSelectors[SoundID.FreestyleTom3] = CreateVariantSelector(tom3Groups);
		freestyleSelectors[SoundID.FreestyleCymbal1] = CreateVariantSelector(hihatGroups);
		freestyleSelectors[SoundID.FreestyleCymbal2] = CreateVariantSelector(rideGroups);
		freestyleSelectors[SoundID.FreestyleCymbal3] = CreateVariantSelector(crashGroups);
		initialized = true;
	}

	private static Func<short, SoundEffect> CreateVariantSelector(List<SoundVariantGroup> sfxHolder)
	{
		// Drums with no samples on disk get a selector that returns default instead of indexing an
		// empty list.
		if (sfxHolder.Count == 0)
		{
			return velocity => default;
		}
		// The loader adds at most eight groups, so steps is at least 15. For example, with 3
		// groups steps is 42: velocity 100 gives index 2, and velocity 127 gives 3, which is
		// clamped to the last group, 2.
		int steps = 127 / sfxHolder.Count;
		return (short velocity) => sfxHolder[((velocity / steps < sfxHolder.Count) ? (velocity / steps) : (sfxHolder.Count - 1))].GetRandomVariant();
	}

	private static void LoadFreestyleGroup(string drumName, List<SoundVariantGroup> sfxHolder)
	{
		// Each of up to eight velocity layers is kept only if its first variant "{drum} {n} 1" is
		// found. Then up to three numbered variants are added to it. The SoundEffect path is
		// relative to the sounds folder and has no extension.
		for (int i = 0; i < 8; i++)
		{
			if (PathUtility.FindAudioFile(Path.Combine(CHUtility.GetSoundsFolder(), "FreestyleDrums", drumName, $"{drumName} {i + 1} 1"), BassAudioManager.AudioExtensions, 3) != null)
			{
				sfxHolder.Add(new SoundVariantGroup());
				for (int j = 0; j < 3; j++)
				{
					if (PathUtility.FindAudioFile(Path.Combine(CHUtility.GetSoundsFolder(), "FreestyleDrums", drumName, $"{drumName} {i + 1} {j + 1}"), BassAudioManager.AudioExtensions, 3) != null)
					{
						SoundEffect sfx = new SoundEffect(Path.Combine("FreestyleDrums", drumName, $"{drumName} {i + 1} {j + 1}"), 1f, 64);
						sfxHolder[sfxHolder.Count - 1].AddVariant(sfx);
					}
				}
			}
		}
	}

	public static void Unload()
	{
		initialized = false;
		for (int i = 0; i < soundEffects.Length; i++)
		{
			// Fixed effects are freed only when they hold a handle, while group variants below are
			// freed unconditionally.
			if (soundEffects[i].sampleHandle != 0)
			{
				AudioEngine.SampleFree(soundEffects[i].sampleHandle);
			}
		}
		List<SoundVariantGroup>[] groupLists = new List<SoundVariantGroup>[8] { snareGroups, kickGroups, tom1Groups, tom2Groups, tom3Groups, hihatGroups, rideGroups, crashGroups };
		foreach (List<SoundVariantGroup> groups in groupLists)
		{
			foreach (SoundVariantGroup group in groups)
			{
				SoundEffect[] effects = group.Variants;
				foreach (SoundEffect effect in effects)
				{
					AudioEngine.SampleFree(effect.sampleHandle);
				}
			}
		}
		// Nulling the array lets the next Initialize pass its already-loaded check.
		soundEffects = null;
	}
}
