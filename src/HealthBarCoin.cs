using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ChartNote : INoteTiming
{
	public float Offset
	{
		get
		{
			return this.offset;
		}
		set
		{
			this.offset = value;
		}
	}

	public float Speed
	{
		get
		{
			return this.speed;
		}
		set
		{
			this.speed = value;
		}
	}

	public ushort Lane
	{
		get
		{
			return this.CurrentNote.FretMask;
		}
	}

	public bool IsActive
	{
		get
		{
			return this.isActive;
		}
		set
		{
			this.isActive = value;
		}
	}

	public uint Tick
	{
		get
		{
			return this.tick;
		}
		set
		{
			this.tick = value;
		}
	}

	public int Index
	{
		get
		{
			return this.index;
		}
		set
		{
			this.index = value;
		}
	}

	public ChartNote()
	{
	}

	ushort INoteTiming.FretMask => Lane;

	int INoteTiming.TickLength => Index;

	float INoteTiming.Time => Speed;

	float INoteTiming.Length => Offset;

	[SpecialName]
	public bool GetIsActive()
	{
		return this.isActive;
	}

	private float speed;

	private float offset;

	public Note CurrentNote;

	private uint tick;

	private int index;

	private bool isActive;
}
