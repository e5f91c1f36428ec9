/*
 * Per-player selection component holding a player index, a chosen byte value and a ready flag,
 * plus a static lookup that turns a Modifier into a display label that can depend on instrument.
 */
using StrikeCore;
using UnityEngine;

public class PlayerSelectionMenu : MonoBehaviour
{
    public int PlayerIndex;

    public byte selection;

    public bool isReady;

    public void ApplySelection(byte choice)
    {
        selection = choice;
    }

    public void SetReady()
    {
        isReady = true;
    }

    public static string GetModifierNameStringFormat(Modifier modifier, Instrument instrument)
    {
        // Drums and ProDrums share drum labels; every other instrument gets the other label where
        // a case differs, e.g. Shuffle gives "Collapse Lanes" on drums but "All Opens" otherwise.
        bool drums = instrument == Instrument.Drums || instrument == Instrument.ProDrums;
        switch (modifier)
        {
            case Modifier.ExtendedSustains: return drums ? "All Kicks" : "All HOPOs";
            case Modifier.PowerChill: return "No Kicks";
            case Modifier.PowerMidi: return "Mirror Mode";
            case Modifier.Shuffle: return drums ? "Collapse Lanes" : "All Opens";
            case Modifier.Randomization: return drums ? "Shuffle" : "All Taps";
            case Modifier.PowerValue: return "Double Notes";
            case Modifier.AltStrum: return "All Strums";
            case Modifier.NoExt: return "HOPOs to Taps";
            case Modifier.NoModCharts: return "No Mod Charts";
            // Modifiers without a case fall back to the enum member name.
            default: return modifier.ToString();
        }
    }
}
