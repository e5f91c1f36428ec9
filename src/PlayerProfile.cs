/*
 * Per-player choices and settings: instrument, difficulty, modifier flags and named game settings
 * with defaults and limits. Computed properties map instrument and difficulty to chart-side enums
 * and classify controller and instrument kinds. Clone makes a shallow copy for another slot and
 * can give it a fresh default name.
 */
using StrikeCore;

public class PlayerProfile
{
    public Instrument instrument;

    public Difficulty difficulty = Difficulty.Expert;

    /// <summary>
    /// Flag set; test it with HasModifier rather than equality.
    /// </summary>
    public Modifier modifiers;

    public bool isRemotePlayer;

    public BoolGameSetting isBot = new BoolGameSetting(null, "bot", false);

    /// <summary>
    /// The Guitar-to-GHL range compares enum values numerically, so it holds only types numbered
    /// within that span.
    /// </summary>
    public IntGameSetting controllerType = new IntGameSetting(null, "controller_type", (int)ControllerType.Guitar, (int)ControllerType.Guitar, (int)ControllerType.GHL);

    public StringGameSetting playerName = new StringGameSetting(null, "name", "Player");

    public IntGameSetting noteSpeed = new IntGameSetting(null, "note_speed", 7, 1, 40);

    public IntGameSetting highwayLength = new IntGameSetting(null, "highway_length", 100, 50, 300);

    public IntGameSetting midiDevice = new IntGameSetting(null, "midi_device", -1, -1, int.MaxValue);

    public BoolGameSetting leftyFlip = new BoolGameSetting(null, "lefty_flip", false);

    public IntGameSetting dynamicsThreshold = new IntGameSetting(null, "dynamics_threshold", 64, 1, 127);

    public IntGameSetting velocitySensitivity = new IntGameSetting(null, "velocity_sensitivity", 0, -1, 100);

    public BoolGameSetting drumDynamicsHidden = new BoolGameSetting(null, "hide_drum_dynamics", false);

    public BoolGameSetting squareTomNotes = new BoolGameSetting(null, "square_tom_notes", false);

    public BoolGameSetting altTaps = new BoolGameSetting(null, "alt_taps", false);

    public BoolGameSetting gamepadMode = new BoolGameSetting(null, "gamepad_mode", false);

    public Chart.Instrument2 ChartInstrument => ChartProcessor.ToChartInstrument(instrument);

    public Chart.Difficulty2 ChartDifficulty => ChartProcessor.ToChartDifficulty(difficulty);

    /// <summary>
    /// Mod charts need both the track's modchart flag and the absence of the NoModCharts modifier.
    /// </summary>
    public bool HasModChartModifier => GlobalVariables.instance.trackMetaData.modchart && !HasModifier(Modifier.NoModCharts);

    public bool IsGHLController => controllerType.GetControllerType == ControllerType.GHL;

    public bool IsAnyDrumsController => controllerType.GetControllerType == ControllerType.Drums || controllerType.GetControllerType == ControllerType.ProDrums;

    public bool IsDrumsInstrument => instrument == Instrument.Drums || instrument == Instrument.ProDrums;

    public PlayerProfile Clone(bool keepName, bool remote)
    {
        // MemberwiseClone is shallow, so the copy shares every setting object with the original,
        // and changing one changes the other; only playerName is replaced, and only when keepName
        // is false.
        PlayerProfile copy = (PlayerProfile)MemberwiseClone();
        copy.isRemotePlayer = remote;
        if (!keepName)
        {
            copy.playerName = new StringGameSetting(null, "name", "Player");
        }
        return copy;
    }

    public bool IsGamepadMode()
    {
        // Depends on BoolGameSetting converting implicitly to bool.
        return gamepadMode;
    }

    public bool HasModifier(Modifier modifier)
    {
        // True if any bit of the mask is set, so a combined mask tests for any of its flags, not
        // all of them.
        return (modifiers & modifier) != 0;
    }
}
