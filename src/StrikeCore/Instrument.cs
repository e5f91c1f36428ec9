/*
 * Instruments as signed bytes, with None at -1. The later names are aliases that reuse the values
 * 0 to 10; for example, GUITAR_5 equals Rhythm (2) and VOCALS equals GuitarCoop (3). Enum.Parse
 * accepts any of these names, but turning a value back into text may give any name that shares it.
 */
namespace StrikeCore
{
    public enum Instrument : sbyte
    {
        None = -1,
        Guitar = 0,
        Bass = 1,
        Rhythm = 2,
        GuitarCoop = 3,
        Keys = 4,
        Drums = 5,
        ProDrums = 6,
        GHLGuitar = 7,
        GHLBass = 8,
        GHLRhythm = 9,
        GHLGuitarCoop = 10,

        GUITAR = Guitar,
        BASS = Bass,
        GUITAR_5 = Rhythm,
        VOCALS = GuitarCoop,
        KEYS = Keys,
        DRUMS = Drums,
        DRUMS_PRO = ProDrums,
        DrumsPro = ProDrums,
        RhythmGuitar = Rhythm,
        GUITAR_LEFTY_FLIP = GHLGuitar,
        BASS_LEFTY_FLIP = GHLBass,
        GUITAR_5_LEFTY_FLIP = GHLRhythm,
        BASS_5_LEFTY_FLIP = GHLGuitarCoop,
        GHL_Guitar = GHLGuitar,
        GHL_Bass = GHLBass,
        GHL_Rhythm = GHLRhythm,
        GHL_GuitarCoop = GHLGuitarCoop,
        GHLCoop = GHLGuitarCoop,
        SixFretGuitar = GHLGuitar,
        SixFretBass = GHLBass,
        SixFretRhythm = GHLRhythm,
        SixFretCoop = GHLGuitarCoop
    }
}
