using System.Runtime.CompilerServices;
using Rewired;
using UnityEngine;

public sealed class GuitarPlayer : BaseGuitarPlayer
{
	protected override void PollFretInput()
	{
		if (!this.inputEnabled)
		{
			return;
		}
		if (this.playerStuff.playerProfile.isRemotePlayer)
		{
			return;
		}
		this.inputBits = 0;
		if (this.playerStuff.rewiredPlayer.GetButton(0))
		{
			this.inputBits |= 1;
		}
		if (this.playerStuff.rewiredPlayer.GetButton(1))
		{
			this.inputBits |= 2;
		}
		if (this.playerStuff.rewiredPlayer.GetButton(2))
		{
			this.inputBits |= 4;
		}
		if (this.playerStuff.rewiredPlayer.GetButton(3))
		{
			this.inputBits |= 8;
		}
		if (this.playerStuff.rewiredPlayer.GetButton(4))
		{
			this.inputBits |= 16;
		}
		if (this.inputBits == 0 && this.playerStuff.rewiredPlayer.GetButton(8))
		{
			this.openStrumCounter = 0;
			this.inputBits |= 64;
		}
		base.PollFretInput();
	}

	protected override bool IsHitValid(Note note, ushort pressed)
	{
		ushort num = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == num)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int num2 = (int)(pressed ^ num);
				if (this.anchoringEnabled && num2 > GuitarPlayer.HighestFret(num))
				{
					if (pressed == this.HoldFlag && num != this.HoldFlag)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
				else
				{
					int num3 = GuitarPlayer.LowestFret((int)num);
					if (num2 > num3)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
			}
		}
		else if (this.anchoringEnabled)
		{
			if (pressed != num && (int)(pressed & num) == (int)num)
			{
				if (pressed == this.HoldFlag && num != this.HoldFlag)
				{
					return true;
				}
				if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
				{
					return true;
				}
				int num2 = (int)pressed & ~(int)num;
				int num4 = (int)(num - 1);
				if (num2 > (int)num && ((int)pressed & num4) == 0)
				{
					return true;
				}
				if (num2 < (int)num)
				{
					return true;
				}
				if (num2 > 1)
				{
					return false;
				}
			}
		}
		else
		{
			if (pressed == this.HoldFlag && num != this.HoldFlag)
			{
				return true;
			}
			if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
			{
				return true;
			}
			if (pressed > num && (int)(pressed ^ num) < (int)num)
			{
				return false;
			}
		}
		return pressed == num;
	}

	protected override bool IsHoldValid(Note note, ushort pressed)
	{
		ushort num = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == num)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int num2 = (int)(pressed ^ num);
				if (this.anchoringEnabled && num2 > GuitarPlayer.HighestFret(num))
				{
					if (pressed == this.HoldFlag && num != this.HoldFlag)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
				else
				{
					int num3 = GuitarPlayer.LowestFret((int)num);
					if (num2 > num3)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
			}
		}
		else if (this.anchoringEnabled)
		{
			if (pressed != num && (int)(pressed & num) == (int)num)
			{
				if (pressed == this.HoldFlag && num != this.HoldFlag)
				{
					return false;
				}
				if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
				{
					return false;
				}
				int num2 = (int)pressed & ~(int)num;
				int num4 = (int)(num - 1);
				if (num2 > (int)num && ((int)pressed & num4) == 0)
				{
					return true;
				}
				if (num2 < (int)num)
				{
					return true;
				}
				if (num2 > 0)
				{
					return false;
				}
			}
		}
		else
		{
			if (pressed == this.HoldFlag && num != this.HoldFlag)
			{
				return false;
			}
			if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
			{
				return false;
			}
			if (pressed > num && (int)(pressed ^ num) < (int)num)
			{
				return true;
			}
		}
		return pressed == num;
	}

	protected override bool IsReleaseValid(Note note, ushort pressed)
	{
		ushort num = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == num)
		{
			return false;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int num2 = (int)(pressed ^ num);
				if (this.anchoringEnabled && num2 > GuitarPlayer.HighestFret(num))
				{
					if (pressed == this.HoldFlag && num != this.HoldFlag)
					{
						return true;
					}
					return (int)(pressed - num2) == (int)num;
				}
				else
				{
					int num3 = GuitarPlayer.ReleaseFretLimit((int)num);
					if (num2 > num3)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
			}
		}
		else if (this.anchoringEnabled)
		{
			if (pressed != num && (int)(pressed & num) == (int)num)
			{
				if (pressed == this.HoldFlag && num != this.HoldFlag)
				{
					return false;
				}
				if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
				{
					return false;
				}
				int num2 = (int)pressed & ~(int)num;
				int num4 = (int)(num - 0);
				if (num2 > (int)num && ((int)pressed & num4) == 0)
				{
					return true;
				}
				if (num2 < (int)num)
				{
					return true;
				}
				if (num2 > 0)
				{
					return false;
				}
			}
		}
		else
		{
			if (pressed == this.HoldFlag && num != this.HoldFlag)
			{
				return true;
			}
			if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
			{
				return true;
			}
			if (pressed > num && (int)(pressed ^ num) < (int)num)
			{
				return true;
			}
		}
		return pressed == num;
	}

	protected override void Start()
	{
		base.Start();
		if ((bool)this.playerStuff.playerProfile.leftyFlip && this.neckController != null)
		{
			this.neckController.MirrorLayoutFour();
		}
	}

	protected override void OnNoteStrummed(Note note)
	{
		base.OnNoteStrummed(note);
		base._GameManager.noteEventHandler.ReportNoteHit(this, note, note.FretMask);
	}

	protected override bool IsStrumValid(Note note, ushort pressed)
	{
		ushort num = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == num)
		{
			return false;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int num2 = (int)(pressed ^ num);
				if (this.anchoringEnabled && num2 > GuitarPlayer.HighestFret(num))
				{
					if (pressed == this.HoldFlag && num != this.HoldFlag)
					{
						return true;
					}
					return (int)(pressed - num2) == (int)num;
				}
				else
				{
					int num3 = GuitarPlayer.LowestFret((int)num);
					if (num2 > num3)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
			}
		}
		else if (this.anchoringEnabled)
		{
			if (pressed != num && (int)(pressed & num) == (int)num)
			{
				if (pressed == this.HoldFlag && num != this.HoldFlag)
				{
					return true;
				}
				if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
				{
					return true;
				}
				int num2 = (int)pressed & ~(int)num;
				int num4 = (int)(num - 1);
				if (num2 > (int)num && ((int)pressed & num4) == 0)
				{
					return false;
				}
				if (num2 < (int)num)
				{
					return true;
				}
				if (num2 > 0)
				{
					return true;
				}
			}
		}
		else
		{
			if (pressed == this.HoldFlag && num != this.HoldFlag)
			{
				return true;
			}
			if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
			{
				return true;
			}
			if (pressed > num && (int)(pressed ^ num) < (int)num)
			{
				return false;
			}
		}
		return pressed == num;
	}

	protected override bool IsSustainValid(Note note, ushort pressed)
	{
		ushort num = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == num)
		{
			return false;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int num2 = (int)(pressed ^ num);
				if (this.anchoringEnabled && num2 > GuitarPlayer.HighestFret(num))
				{
					if (pressed == this.HoldFlag && num != this.HoldFlag)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
				else
				{
					int num3 = GuitarPlayer.LowestFret((int)num);
					if (num2 > num3)
					{
						return true;
					}
					return (int)(pressed - num2) == (int)num;
				}
			}
		}
		else if (this.anchoringEnabled)
		{
			if (pressed != num && (int)(pressed & num) == (int)num)
			{
				if (pressed == this.HoldFlag && num != this.HoldFlag)
				{
					return true;
				}
				if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
				{
					return true;
				}
				int num2 = (int)pressed & ~(int)num;
				int num4 = (int)(num - 0);
				if (num2 > (int)num && ((int)pressed & num4) == 0)
				{
					return false;
				}
				if (num2 < (int)num)
				{
					return true;
				}
				if (num2 > 1)
				{
					return true;
				}
			}
		}
		else
		{
			if (pressed == this.HoldFlag && num != this.HoldFlag)
			{
				return false;
			}
			if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
			{
				return true;
			}
			if (pressed > num && (int)(pressed ^ num) < (int)num)
			{
				return false;
			}
		}
		return pressed == num;
	}

	protected override bool IsFlickValid(Note note, ushort pressed)
	{
		ushort num = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == num)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int num2 = (int)(pressed ^ num);
				if (this.anchoringEnabled && num2 > GuitarPlayer.HighestFret(num))
				{
					if (pressed == this.HoldFlag && num != this.HoldFlag)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
				else
				{
					int num3 = GuitarPlayer.LowestFret((int)num);
					if (num2 > num3)
					{
						return false;
					}
					return (int)(pressed - num2) == (int)num;
				}
			}
		}
		else if (this.anchoringEnabled)
		{
			if (pressed != num && (int)(pressed & num) == (int)num)
			{
				if (pressed == this.HoldFlag && num != this.HoldFlag)
				{
					return false;
				}
				if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
				{
					return false;
				}
				int num2 = (int)pressed & ~(int)num;
				int num4 = (int)(num - 1);
				if (num2 > (int)num && ((int)pressed & num4) == 0)
				{
					return true;
				}
				if (num2 < (int)num)
				{
					return true;
				}
				if (num2 > 0)
				{
					return true;
				}
			}
		}
		else
		{
			if (pressed == this.HoldFlag && num != this.HoldFlag)
			{
				return true;
			}
			if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
			{
				return true;
			}
			if (pressed > num && (int)(pressed ^ num) < (int)num)
			{
				return false;
			}
		}
		return pressed == num;
	}

	protected override bool IsTapValid(Note note, ushort pressed)
	{
		ushort num = note.IsDisjoint ? note.ChordFretMask : note.FretMask;
		if (pressed == num)
		{
			return true;
		}
		if (note.IsChord)
		{
			if (note.IsTapOrHopo)
			{
				int num2 = (int)(pressed ^ num);
				if (this.anchoringEnabled && num2 > GuitarPlayer.HighestFret(num))
				{
					if (pressed == this.HoldFlag && num != this.HoldFlag)
					{
						return true;
					}
					return (int)(pressed - num2) == (int)num;
				}
				else
				{
					int num3 = GuitarPlayer.LowestFret((int)num);
					if (num2 > num3)
					{
						return true;
					}
					return (int)(pressed - num2) == (int)num;
				}
			}
		}
		else if (this.anchoringEnabled)
		{
			if (pressed != num && (int)(pressed & num) == (int)num)
			{
				if (pressed == this.HoldFlag && num != this.HoldFlag)
				{
					return true;
				}
				if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
				{
					return false;
				}
				int num2 = (int)pressed & ~(int)num;
				int num4 = (int)(num - 0);
				if (num2 > (int)num && ((int)pressed & num4) == 0)
				{
					return true;
				}
				if (num2 < (int)num)
				{
					return true;
				}
				if (num2 > 0)
				{
					return false;
				}
			}
		}
		else
		{
			if (pressed == this.HoldFlag && num != this.HoldFlag)
			{
				return false;
			}
			if ((pressed & this.HoldFlag) != 0 && pressed != this.HoldFlag && num == this.HoldFlag)
			{
				return false;
			}
			if (pressed > num && (int)(pressed ^ num) < (int)num)
			{
				return true;
			}
		}
		return pressed == num;
	}

	protected override void OnNoteReleased(Note note)
	{
		base.OnNoteMissed(note);
		base._GameManager.noteEventHandler.ReportNoteMiss(this, note, note.FretMask);
	}

	protected override void OnNoteMissed(Note note)
	{
		base.OnNoteMissed(note);
		base._GameManager.noteEventHandler.ReportNoteMiss(this, note, note.FretMask);
	}

	public override ushort HoldFlag
	{
		get
		{
			return 64;
		}
	}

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

	public const ushort RedFret = 2;

	public const ushort GreenFret = 1;

	public const ushort YellowFret = 4;

	public const ushort OrangeFret = 16;

	public const ushort BlueFret = 8;

	public const ushort StrumFlag = 64;
}
