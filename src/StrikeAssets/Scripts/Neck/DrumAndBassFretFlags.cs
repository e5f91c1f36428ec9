using System;

// Bits of a drum fret code that the drum neck treats apart.
[Flags]
public enum DrumAndBassFretFlags : ushort
{
    // The kick pedal (Note.DrumPads.KickOrange): every pad flashes.
    AnySustain = 0x80
}
