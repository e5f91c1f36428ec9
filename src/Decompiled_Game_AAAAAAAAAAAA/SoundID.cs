// The game's sound effects: 0..16 index GameAudioManager's table in its order; the freestyle drums come after.
public enum SoundID
{
    Beginning,
    StarPowerAwarded,
    StarPowerAvailable,
    StarPowerDeployed,
    StarPowerRelease,
    BadNote1,
    BadNote2,
    BadNote3,
    BadNote4,
    BadNote5,
    LoseMultiplier,
    HighwayRewind,
    SongFail,
    ScrollUp,
    ScrollDown,
    Confirm,
    Cancel,
    FreestyleSnare,
    FreestyleKick,
    FreestyleTom1,
    FreestyleTom2,
    FreestyleTom3,
    FreestyleCymbal1,
    FreestyleCymbal2,
    FreestyleCymbal3,
    None,
    // Cymbal 1 plays the hi-hat samples.
    FreestyleHiHat = FreestyleCymbal1
}
