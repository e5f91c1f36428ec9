/*
 * Flag enumeration over ushort with one named bit, AnySustain at 0x80.
 */
using System;

[Flags]
public enum DrumAndBassFretFlags : ushort
{
    AnySustain = 0x80
}
