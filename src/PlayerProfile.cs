using StrikeCore;

// A player's choices: instrument, difficulty, controller and modifiers.
public class PlayerProfile
{
    public Instrument instrument;

    public Difficulty difficulty = Difficulty.Expert;

    public Modifier modifiers;

    public bool isRemotePlayer;

    public BoolGameSetting isBot = new BoolGameSetting(null, "bot", false);

    public IntGameSetting controllerType = new IntGameSetting(null, "controller_type", (int)ControllerType.Guitar, (int)ControllerType.Guitar, (int)ControllerType.GHL);

    public IntGameSetting midiDevice = new IntGameSetting(null, "midi_device", -1, -1, int.MaxValue);

    // CHPlayer.HasFullKeyMapping's name for midiDevice (-1: no MIDI device).
    public IntGameSetting ʺˀʼʻʷʳʸʺʲʹʺ => midiDevice;

    public Chart.Instrument2 ChartInstrument => ChartProcessor.ToChartInstrument(instrument);

    public Chart.Difficulty2 ChartDifficulty => ChartProcessor.ToChartDifficulty(difficulty);

    public bool IsDrumsInstrument => instrument == Instrument.Drums || instrument == Instrument.ProDrums;

    public bool HasModifier(Modifier modifier)
    {
        return (modifiers & modifier) != 0;
    }
}
