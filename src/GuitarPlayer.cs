/*
 * Turns one local player's five-fret guitar input into a bitmask and decides, for each note and
 * each kind of input event, whether that mask counts. PollFretInput rebuilds the shared inputBits
 * field on each poll from Rewired actions 0 to 4. It adds the bit-64 flag only when no fret is
 * down and action 8 is held, then hands control to the base class. Each Is...Valid predicate takes
 * the note's mask (the chord mask for disjoint notes) and branches on chord versus single note,
 * tap/HOPO status and anchoringEnabled. Hits and misses are also reported to the game manager's
 * note animator.
 */
using System.Runtime.CompilerServices;
using Rewired;
using UnityEngine;

public sealed class GuitarPlayer : BaseGuitarPlayer
{
	protected override void PollFretInput()
	{
		// While input is disabled, or for a remote profile, inputBits keeps its previous value and
		// base.PollFretInput is not called either.
		if (!inputEnabled)
		{
			return;
		}
		if (playerStuff.playerProfile.isRemotePlayer)
		{
			return;
		}
		// Cleared first so a fret released since the last poll drops out of the mask; the ORs
		// below only ever add bits.
		inputBits = 0;
		if (playerStuff.rewiredPlayer.GetButton(0))
		{
			inputBits |= GreenFret;
		}
		if (playerStuff.rewiredPlayer.GetButton(1))
		{
			inputBits |= RedFret;
		}
		if (playerStuff.rewiredPlayer.GetButton(2))
		{
			inputBits |= YellowFret;
		}
		if (playerStuff.rewiredPlayer.GetButton(3))
		{
			inputBits |= BlueFret;
		}
		if (playerStuff.rewiredPlayer.GetButton(4))
		{
			inputBits |= OrangeFret;
		}
		// Action 8 adds the flag only when no fret bit was set, so a fret plus action 8 yields the
		// plain fret mask; this branch also restarts openStrumCounter at zero.
		if (inputBits == 0 && playerStuff.rewiredPlayer.GetButton(8))
		{
			openStrumCounter = 0;
			inputBits |= StrumFlag;
		}
		base.PollFretInput();
	}

	protected override bool IsHitValid(Note note, ushort pressed)
	{
		// Disjoint notes are judged against their chord mask; an exact match is a hit at once.
		ushort noteFrets = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == noteFrets)
		{
			return true;
		}
		if (note.IsChord)
		{
			// Only tap/HOPO chords get the leniency below; other chords fall through to the
			// exact-match return. extraFrets is an XOR, so it also holds note frets that are not
			// pressed, and pressed - extraFrets == noteFrets holds only when every differing bit
			// is an extra pressed bit.
			if (note.IsTapOrHopo)
			{
				int extraFrets = pressed ^ noteFrets;
				// Example: chord Green|Red = 3 with pressed 7 gives extraFrets 4, above
				// HighestFret 2, and 7 - 4 = 3, so it is a hit.
				if (anchoringEnabled && extraFrets > HighestFret(noteFrets))
				{
					if (pressed == HoldFlag && noteFrets != HoldFlag)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
				else
				{
					// Example: chord Red|Yellow = 6 with pressed 7 gives extraFrets 1, not above
					// 2, and 7 - 1 = 6, a hit; pressed 2 gives extraFrets 4 > 2, refused.
					int lowestFret = LowestFret(noteFrets);
					if (extraFrets > lowestFret)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
			}
		}
		else if (anchoringEnabled)
		{
			// A single note gets these rules only when all its frets are pressed plus more;
			// otherwise the final exact comparison decides.
			if (pressed != noteFrets && (pressed & noteFrets) == noteFrets)
			{
				if (pressed == HoldFlag && noteFrets != HoldFlag)
				{
					return true;
				}
				if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
				{
					return true;
				}
				// Example: note Yellow = 4 with pressed 5 gives extraFrets 1 < 4, accepted;
				// pressed 12 gives extraFrets 8 > 4 with no bit under 4 pressed (lowerFrets = 3),
				// also accepted.
				int extraFrets = pressed & ~noteFrets;
				int lowerFrets = noteFrets - 1;
				if (extraFrets > noteFrets && (pressed & lowerFrets) == 0)
				{
					return true;
				}
				if (extraFrets < noteFrets)
				{
					return true;
				}
				// Reached when frets both below and above the note are held: note 4 with pressed
				// 13 gives extraFrets 9, refused.
				if (extraFrets > 1)
				{
					return false;
				}
			}
		}
		else
		{
			// Without anchoring, the lone bit-64 input is a hit on any note whose mask is not
			// exactly 64, and a fret plus bit 64 is a hit on an open note.
			if (pressed == HoldFlag && noteFrets != HoldFlag)
			{
				return true;
			}
			if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
			{
				return true;
			}
			// Example: note Red = 2 with pressed 3: 3 > 2 and 3 ^ 2 = 1 < 2, refused.
			if (pressed > noteFrets && (pressed ^ noteFrets) < noteFrets)
			{
				return false;
			}
		}
		return pressed == noteFrets;
	}

	protected override bool IsHoldValid(Note note, ushort pressed)
	{
		ushort noteFrets = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == noteFrets)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int extraFrets = pressed ^ noteFrets;
				if (anchoringEnabled && extraFrets > HighestFret(noteFrets))
				{
					if (pressed == HoldFlag && noteFrets != HoldFlag)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
				else
				{
					int lowestFret = LowestFret(noteFrets);
					if (extraFrets > lowestFret)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (pressed != noteFrets && (pressed & noteFrets) == noteFrets)
			{
				// Unlike the hit check, a hold refuses both bit-64 cases.
				if (pressed == HoldFlag && noteFrets != HoldFlag)
				{
					return false;
				}
				if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
				{
					return false;
				}
				int extraFrets = pressed & ~noteFrets;
				int lowerFrets = noteFrets - 1;
				if (extraFrets > noteFrets && (pressed & lowerFrets) == 0)
				{
					return true;
				}
				if (extraFrets < noteFrets)
				{
					return true;
				}
				// Any remaining extra frets end the hold: note 4 with pressed 13 (extraFrets 9)
				// returns false.
				if (extraFrets > 0)
				{
					return false;
				}
			}
		}
		else
		{
			if (pressed == HoldFlag && noteFrets != HoldFlag)
			{
				return false;
			}
			if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
			{
				return false;
			}
			// Lower frets held with the note keep the hold: note 2 with pressed 3 returns true.
			if (pressed > noteFrets && (pressed ^ noteFrets) < noteFrets)
			{
				return true;
			}
		}
		return pressed == noteFrets;
	}

	protected override bool IsReleaseValid(Note note, ushort pressed)
	{
		ushort noteFrets = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		// An input still equal to the note's mask never counts as a release.
		if (pressed == noteFrets)
		{
			return false;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int extraFrets = pressed ^ noteFrets;
				if (anchoringEnabled && extraFrets > HighestFret(noteFrets))
				{
					if (pressed == HoldFlag && noteFrets != HoldFlag)
					{
						return true;
					}
					return pressed - extraFrets == noteFrets;
				}
				else
				{
					int fretLimit = ReleaseFretLimit(noteFrets);
					if (extraFrets > fretLimit)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (pressed != noteFrets && (pressed & noteFrets) == noteFrets)
			{
				if (pressed == HoldFlag && noteFrets != HoldFlag)
				{
					return false;
				}
				if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
				{
					return false;
				}
				int extraFrets = pressed & ~noteFrets;
				int lowerFrets = noteFrets - 0;
				if (extraFrets > noteFrets && (pressed & lowerFrets) == 0)
				{
					return true;
				}
				if (extraFrets < noteFrets)
				{
					return true;
				}
				if (extraFrets > 0)
				{
					return false;
				}
			}
		}
		else
		{
			// Without anchoring, the lone bit-64 input, a fret plus bit 64 on an open note, or
			// lower frets added to the note all count as a release.
			if (pressed == HoldFlag && noteFrets != HoldFlag)
			{
				return true;
			}
			if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
			{
				return true;
			}
			if (pressed > noteFrets && (pressed ^ noteFrets) < noteFrets)
			{
				return true;
			}
		}
		return pressed == noteFrets;
	}

	protected override void Start()
	{
		base.Start();
		// The neck is mirrored only when the lefty setting is on and a neck controller is
		// assigned, and only after base.Start has run.
		if ((bool)playerStuff.playerProfile.leftyFlip && neckController != null)
		{
			neckController.MirrorLayoutFour();
		}
	}

	protected override void OnNoteStrummed(Note note)
	{
		base.OnNoteStrummed(note);
		// The animator gets the note's own FretMask, not the chord mask the predicates use for
		// disjoint notes.
		base._GameManager.noteAnimator.ReportNoteHit(this, note, note.FretMask);
	}

	protected override bool IsStrumValid(Note note, ushort pressed)
	{
		ushort noteFrets = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		// An exact match returns false here, the reverse of the hit check.
		if (pressed == noteFrets)
		{
			return false;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int extraFrets = pressed ^ noteFrets;
				if (anchoringEnabled && extraFrets > HighestFret(noteFrets))
				{
					if (pressed == HoldFlag && noteFrets != HoldFlag)
					{
						return true;
					}
					return pressed - extraFrets == noteFrets;
				}
				else
				{
					int lowestFret = LowestFret(noteFrets);
					if (extraFrets > lowestFret)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (pressed != noteFrets && (pressed & noteFrets) == noteFrets)
			{
				if (pressed == HoldFlag && noteFrets != HoldFlag)
				{
					return true;
				}
				if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
				{
					return true;
				}
				int extraFrets = pressed & ~noteFrets;
				int lowerFrets = noteFrets - 1;
				// Higher frets pressed without lower ones refuse the strum; other supersets accept
				// it. Note 4 with 12 returns false, while 5 or 13 returns true.
				if (extraFrets > noteFrets && (pressed & lowerFrets) == 0)
				{
					return false;
				}
				if (extraFrets < noteFrets)
				{
					return true;
				}
				if (extraFrets > 0)
				{
					return true;
				}
			}
		}
		else
		{
			if (pressed == HoldFlag && noteFrets != HoldFlag)
			{
				return true;
			}
			if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
			{
				return true;
			}
			if (pressed > noteFrets && (pressed ^ noteFrets) < noteFrets)
			{
				return false;
			}
		}
		return pressed == noteFrets;
	}

	protected override bool IsSustainValid(Note note, ushort pressed)
	{
		ushort noteFrets = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		// An exact match is not a valid sustain input here.
		if (pressed == noteFrets)
		{
			return false;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int extraFrets = pressed ^ noteFrets;
				if (anchoringEnabled && extraFrets > HighestFret(noteFrets))
				{
					if (pressed == HoldFlag && noteFrets != HoldFlag)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
				else
				{
					// Unlike the hit check, extraFrets above the lowest chord fret accepts: chord
					// 6 with pressed 2 returns true.
					int lowestFret = LowestFret(noteFrets);
					if (extraFrets > lowestFret)
					{
						return true;
					}
					return pressed - extraFrets == noteFrets;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (pressed != noteFrets && (pressed & noteFrets) == noteFrets)
			{
				if (pressed == HoldFlag && noteFrets != HoldFlag)
				{
					return true;
				}
				if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
				{
					return true;
				}
				int extraFrets = pressed & ~noteFrets;
				int lowerFrets = noteFrets - 0;
				if (extraFrets > noteFrets && (pressed & lowerFrets) == 0)
				{
					return false;
				}
				if (extraFrets < noteFrets)
				{
					return true;
				}
				if (extraFrets > 1)
				{
					return true;
				}
			}
		}
		else
		{
			// Lone bit 64 on a non-open note is refused, but a fret plus bit 64 on an open note is
			// accepted.
			if (pressed == HoldFlag && noteFrets != HoldFlag)
			{
				return false;
			}
			if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
			{
				return true;
			}
			if (pressed > noteFrets && (pressed ^ noteFrets) < noteFrets)
			{
				return false;
			}
		}
		return pressed == noteFrets;
	}

	protected override bool IsFlickValid(Note note, ushort pressed)
	{
		ushort noteFrets = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == noteFrets)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int extraFrets = pressed ^ noteFrets;
				if (anchoringEnabled && extraFrets > HighestFret(noteFrets))
				{
					if (pressed == HoldFlag && noteFrets != HoldFlag)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
				else
				{
					int lowestFret = LowestFret(noteFrets);
					if (extraFrets > lowestFret)
					{
						return false;
					}
					return pressed - extraFrets == noteFrets;
				}
			}
		}
		else if (anchoringEnabled)
		{
			// With anchoring, every superset of a single note's frets passes except the two bit-64
			// cases, since extraFrets is nonzero here and one of the three checks below always
			// holds.
			if (pressed != noteFrets && (pressed & noteFrets) == noteFrets)
			{
				if (pressed == HoldFlag && noteFrets != HoldFlag)
				{
					return false;
				}
				if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
				{
					return false;
				}
				int extraFrets = pressed & ~noteFrets;
				int lowerFrets = noteFrets - 1;
				if (extraFrets > noteFrets && (pressed & lowerFrets) == 0)
				{
					return true;
				}
				if (extraFrets < noteFrets)
				{
					return true;
				}
				if (extraFrets > 0)
				{
					return true;
				}
			}
		}
		else
		{
			if (pressed == HoldFlag && noteFrets != HoldFlag)
			{
				return true;
			}
			if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
			{
				return true;
			}
			if (pressed > noteFrets && (pressed ^ noteFrets) < noteFrets)
			{
				return false;
			}
		}
		return pressed == noteFrets;
	}

	protected override bool IsTapValid(Note note, ushort pressed)
	{
		ushort noteFrets = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == noteFrets)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int extraFrets = pressed ^ noteFrets;
				if (anchoringEnabled && extraFrets > HighestFret(noteFrets))
				{
					if (pressed == HoldFlag && noteFrets != HoldFlag)
					{
						// Unlike the hit check, the lone bit-64 input accepts a tap on a tap/HOPO
						// chord.
						return true;
					}
					return pressed - extraFrets == noteFrets;
				}
				else
				{
					int lowestFret = LowestFret(noteFrets);
					// Example: chord 6 with pressed 2 gives extraFrets 4 > 2, accepted.
					if (extraFrets > lowestFret)
					{
						return true;
					}
					return pressed - extraFrets == noteFrets;
				}
			}
		}
		else if (anchoringEnabled)
		{
			if (pressed != noteFrets && (pressed & noteFrets) == noteFrets)
			{
				if (pressed == HoldFlag && noteFrets != HoldFlag)
				{
					return true;
				}
				if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
				{
					return false;
				}
				int extraFrets = pressed & ~noteFrets;
				int lowerFrets = noteFrets - 0;
				if (extraFrets > noteFrets && (pressed & lowerFrets) == 0)
				{
					return true;
				}
				if (extraFrets < noteFrets)
				{
					return true;
				}
				if (extraFrets > 0)
				{
					return false;
				}
			}
		}
		else
		{
			// Without anchoring, both bit-64 cases are refused, while lower frets held with a
			// single note accept the tap: note 2, pressed 3.
			if (pressed == HoldFlag && noteFrets != HoldFlag)
			{
				return false;
			}
			if ((pressed & HoldFlag) != 0 && pressed != HoldFlag && noteFrets == HoldFlag)
			{
				return false;
			}
			if (pressed > noteFrets && (pressed ^ noteFrets) < noteFrets)
			{
				return true;
			}
		}
		return pressed == noteFrets;
	}

	protected override void OnNoteReleased(Note note)
	{
		base.OnNoteMissed(note);
		base._GameManager.noteAnimator.ReportNoteMiss(this, note, note.FretMask);
	}

	protected override void OnNoteMissed(Note note)
	{
		// Base miss handling runs first, then the animator is told with the note's FretMask.
		base.OnNoteMissed(note);
		base._GameManager.noteAnimator.ReportNoteMiss(this, note, note.FretMask);
	}

	/// <summary>
	/// Both pressed and noteFrets are compared against this value in every predicate.
	/// </summary>
	public override ushort HoldFlag
	{
		get
		{
			return 64;
		}
	}

	/// <summary>
	/// Bit 64 is checked before the fret bits, so any mask holding it reports 64 as lowest. An
	/// empty mask returns 0, which every nonzero extraFrets exceeds.
	/// </summary>
	private static int LowestFret(int mask)
	{
		if ((mask & 64) != 0)
		{
			return 64;
		}
		if ((mask & 1) != 0)
		{
			return 1;
		}
		if ((mask & 2) != 0)
		{
			return 2;
		}
		if ((mask & 4) != 0)
		{
			return 4;
		}
		if ((mask & 8) != 0)
		{
			return 8;
		}
		if ((mask & 16) != 0)
		{
			return 16;
		}
		return 0;
	}

	/// <summary>
	/// Scans Orange down to Green and only then bit 64, so 64 is returned only when no fret bit is
	/// set; mask 6 gives 4, an empty mask 0.
	/// </summary>
	private static int HighestFret(int mask)
	{
		if ((mask & 16) != 0)
		{
			return 16;
		}
		if ((mask & 8) != 0)
		{
			return 8;
		}
		if ((mask & 4) != 0)
		{
			return 4;
		}
		if ((mask & 2) != 0)
		{
			return 2;
		}
		if ((mask & 1) != 0)
		{
			return 1;
		}
		if ((mask & 64) != 0)
		{
			return 64;
		}
		return 0;
	}

	private static int ReleaseFretLimit(int mask)
	{
		if ((mask & -10) != 0)
		{
			return 75;
		}
		if ((mask & 0) != 0)
		{
			return 0;
		}
		if ((mask & 8) != 0)
		{
			return 7;
		}
		if ((mask & 5) != 0)
		{
			return 3;
		}
		if ((mask & 4) != 0)
		{
			return 5;
		}
		if ((mask & 81) != 0)
		{
			return -40;
		}
		return 0;
	}

	/// <summary>
	/// Fret bits are powers of two in colour order (Green 1, Red 2, Yellow 4, Blue 8, Orange 16),
	/// so a lower numeric value means lower frets, which the less-than checks in the anchoring
	/// branches rely on.
	/// </summary>
	public const ushort RedFret = 2;

	public const ushort GreenFret = 1;

	public const ushort YellowFret = 4;

	public const ushort OrangeFret = 16;

	public const ushort BlueFret = 8;

	/// <summary>
	/// Shares bit 64 with HoldFlag, so the flag set in PollFretInput is what the predicates see
	/// when they test pressed == HoldFlag.
	/// </summary>
	public const ushort StrumFlag = 64;
}
