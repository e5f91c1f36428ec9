using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ChartNote : INoteTiming
{
	public float Length
	{
		get
		{
			return length;
		}
		set
		{
			length = value;
		}
	}

	public float Time
	{
		get
		{
			return time;
		}
		set
		{
			time = value;
		}
	}

	public ushort Lane
	{
		get
		{
			return CurrentNote.FretMask;
		}
	}

	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			isActive = value;
		}
	}

	public uint Tick
	{
		get
		{
			return tick;
		}
		set
		{
			tick = value;
		}
	}

	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	public ChartNote()
	{
	}

	ushort INoteTiming.FretMask => Lane;

	int INoteTiming.TickLength => Index;

	float INoteTiming.Time => Time;

	float INoteTiming.Length => Length;

	[SpecialName]
	public bool GetIsActive()
	{
		return isActive;
	}

	private float time;

	private float length;

	public Note CurrentNote;

	private uint tick;

	private int index;

	private bool isActive;
}
