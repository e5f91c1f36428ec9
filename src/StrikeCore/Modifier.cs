/*
 * Combinable bit flags stored in a uint; each of the nine members has its own bit, 0 through 8.
 */
using System;

namespace StrikeCore
{
    [Flags]
    public enum Modifier : uint
    {
        ExtendedSustains = 1 << 0,
        PowerChill = 1 << 1,
        PowerMidi = 1 << 2,
        Shuffle = 1 << 3,
        Randomization = 1 << 4,
        PowerValue = 1 << 5,
        AltStrum = 1 << 6,
        NoExt = 1 << 7,
        NoModCharts = 1 << 8
    }
}
