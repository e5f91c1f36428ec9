/*
 * Finds which instrument and difficulty pairs a raw chart text actually holds notes for. The regex
 * picks out bracketed track headers such as [ExpertSingle] together with their brace body, which
 * ends at the first closing brace. A pair is recorded only if that body contains "= N ". Drums
 * tracks that contain "= N 6" also record Pro Drums at the same difficulty.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using StrikeCore;

public class ChartAvailability
{
    private static readonly Regex Track = new Regex(@"\[(Easy|Medium|Hard|Expert)(Single|DoubleGuitar|DoubleBass|DoubleRhythm|Drums|Keyboard|GHLGuitar|GHLBass|GHLRhythm|GHLCoop)\]\s*\{([^}]*)\}");

    private static readonly Dictionary<string, Instrument> Instruments = new Dictionary<string, Instrument>
    {
        { "Single", Instrument.Guitar },
        { "DoubleGuitar", Instrument.GuitarCoop },
        { "DoubleBass", Instrument.Bass },
        { "DoubleRhythm", Instrument.Rhythm },
        { "Drums", Instrument.Drums },
        { "Keyboard", Instrument.Keys },
        { "GHLGuitar", Instrument.GHLGuitar },
        { "GHLBass", Instrument.GHLBass },
        { "GHLRhythm", Instrument.GHLRhythm },
        { "GHLCoop", Instrument.GHLGuitarCoop }
    };

    private readonly HashSet<(Instrument, Difficulty)> tracks = new HashSet<(Instrument, Difficulty)>();

    public ChartAvailability(string chartText)
    {
        foreach (Match match in Track.Matches(chartText))
        {
            if (match.Groups[3].Value.Contains("= N "))
            {
                Instrument instrument = Instruments[match.Groups[2].Value];
                // Parsing by name relies on Difficulty having members named like the four regex
                // options; Enum.Parse throws otherwise.
                Difficulty difficulty = (Difficulty)System.Enum.Parse(typeof(Difficulty), match.Groups[1].Value);
                tracks.Add((instrument, difficulty));
                // For example, "[HardDrums] { 768 = N 6 0 }" records both Drums and Pro Drums on
                // Hard.
                if (instrument == Instrument.Drums && match.Groups[3].Value.Contains("= N 6"))
                {
                    tracks.Add((Instrument.ProDrums, difficulty));
                }
            }
        }
    }

    public bool HasChart(Instrument instrument, Difficulty difficulty)
    {
        return tracks.Contains((instrument, difficulty));
    }

    public bool HasInstrument(Instrument instrument)
    {
        foreach ((Instrument, Difficulty) track in tracks)
        {
            if (track.Item1 == instrument)
            {
                return true;
            }
        }
        return false;
    }
}
