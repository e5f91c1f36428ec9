/*
 * Turns the player's controller buttons into a fret bitmask, judges whether that mask may hit a
 * note, mirrors lanes for lefty play, and reports hit lanes to the note animator. PollFretInput
 * sets inputBits, with buttons mapped to bits 1 to 32 and open strum to 64, then defers to the
 * base class, whose matching presumably calls IsHitValid with such masks.
 */
using Rewired;

public sealed class GHLPlayer
	: BaseGuitarPlayer
{
	public const ushort Fret8Mask = 8;

	public const ushort Fret16Mask = 16;

	public const ushort Fret32Mask = 32;

	public const ushort GreenMask = 1;

	public const ushort RedMask = 2;

	public const ushort YellowMask = 4;

	public const ushort Fret64Mask = 64;

	protected override void PollFretInput()
	{
		if (!inputEnabled)
		{
			return;
		}
		if (playerStuff.playerProfile.isRemotePlayer)
		{
			return;
		}
		inputBits = 0;
		if (playerStuff.rewiredPlayer.GetButton(0))
		{
			inputBits |= 1;
		}
		if (playerStuff.rewiredPlayer.GetButton(1))
		{
			inputBits |= 2;
		}
		if (playerStuff.rewiredPlayer.GetButton(2))
		{
			inputBits |= 4;
		}
		if (playerStuff.rewiredPlayer.GetButton(3))
		{
			inputBits |= 8;
		}
		if (playerStuff.rewiredPlayer.GetButton(4))
		{
			inputBits |= 16;
		}
		if (playerStuff.rewiredPlayer.GetButton(24))
		{
			inputBits |= 32;
		}
		// Open strum counts only while no fret bit is set; it also zeroes openStrumCounter.
		if (inputBits == 0 && playerStuff.rewiredPlayer.GetButton(8))
		{
			openStrumCounter = 0;
			inputBits |= 64;
		}
		base.PollFretInput();
	}

	public override void RefreshLeftyFlipMode()
	{
		base.RefreshLeftyFlipMode();
		if ((bool)playerStuff.playerProfile.leftyFlip && playerStuff.playerProfile.IsGHLController)
		{
			NoteProcessor.SwapLaneRows(notes);
		}
	}

	protected override void Start()
	{
		base.Start();
		if ((bool)playerStuff.playerProfile.leftyFlip && neckController != null)
		{
			neckController.MirrorLayoutOne();
		}
	}

	protected override bool IsHitValid(Note note, ushort pressedBits)
	{
		ushort noteMask = ((!note.IsDisjoint) ? note.FretMask : note.ChordFretMask);
		// Strict fretting rejects a press that covers the note's frets plus extras.
		if (strictFretting && pressedBits != noteMask && (pressedBits & noteMask) == noteMask)
		{
			return false;
		}
		if (!note.IsChord && pressedBits > noteMask)
		{
			int extraBits = pressedBits ^ noteMask;
			// This rejects presses that miss a note fret; for note 16 pressed 17, extraBits is 1
			// and 17 - 1 = 16 passes.
			if ((pressedBits - extraBits & noteMask) != pressedBits - extraBits)
			{
				return false;
			}
			// Notes 1 and 8 allow no extra frets at all.
			if (noteMask == 8 || noteMask == 1)
			{
				return false;
			}
			if (noteMask == 16)
			{
				if ((extraBits & 32) != 32 && (extraBits & 4) != 4)
				{
					return !((extraBits & 2) == 2);
				}
				return false;
			}
			if (noteMask == 32)
			{
				return (extraBits & 4) != 4;
			}
			if (noteMask == 2)
			{
				if ((extraBits & 32) != 32 && (extraBits & 4) != 4)
				{
					return !((extraBits & 16) == 16);
				}
				return false;
			}
			if (noteMask == 4)
			{
				return (extraBits & 32) != 32;
			}
		}
		return pressedBits == noteMask;
	}

	protected override void DispatchMidBitsNote(Note note)
	{
		base.DispatchMidBitsNote(note);
		// Folds bits 8, 16 and 32 onto 1, 2 and 4: FretMask 20 gives 2 | 4 = 6.
		byte whiteLanes = (byte)(note.FretMask >> 3);
		byte blackLanes = (byte)(note.FretMask & 7);
		byte laneMask = (byte)(whiteLanes | blackLanes);
		_GameManager.noteAnimator.ReportNoteHit(this, note, laneMask);
	}

	public override ushort HoldFlag => 64;
}
