/*
 * Stores one chart note's float time and length, its tick position and tick length, an active flag
 * and the Note it wraps, all as plain get/set properties.
 */
using System;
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

	/// <summary>
	/// The fret mask is not stored here; it is read from CurrentNote on each access, so CurrentNote
	/// must be assigned first.
	/// </summary>
	public ushort FretMask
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

	public int TickLength
	{
		get
		{
			return tickLength;
		}
		set
		{
			tickLength = value;
		}
	}

	public ChartNote()
	{
	}

	private float time;

	private float length;

	public Note CurrentNote;

	private uint tick;

	private int tickLength;

	private bool isActive;
}
