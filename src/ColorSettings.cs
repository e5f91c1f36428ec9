/*
 * Builds a full set of color settings, one StringGameSetting per public field, and can override
 * them from a per-name INI file. The constructor walks every public instance field by reflection.
 * It seeds each one with a hex color, chosen by matching parts of the field's name against the
 * Defaults table. Each setting is created with its field's name next to that default color. Load
 * starts from those defaults and, only when the file exists, lets each setting read from the
 * "colors" section of the same parser.
 */
using System.IO;
using System.Reflection;
using UnityEngine;

public class ColorSettings
{
    /// <summary>
    /// Every field here must stay a public instance StringGameSetting. The constructor assigns one
    /// to each public instance field by reflection and Load casts each one back, so a field of
    /// another type would make those calls throw.
    /// </summary>
    public StringGameSetting sixFretGuitarNoteBlackLeft, sixFretGuitarNoteBlackMiddle, sixFretGuitarNoteBlackRight,
        sixFretGuitarNoteWhiteLeft, sixFretGuitarNoteWhiteMiddle, sixFretGuitarNoteWhiteRight, sixFretGuitarNoteOpen,
        sixFretGuitarNoteSpPhrase, sixFretGuitarNoteSpPhraseActive, sixFretGuitarNoteSpActive, sixFretGuitarNoteHOPO,
        sixFretGuitarNoteTapBlackLeft, sixFretGuitarNoteTapBlackMiddle, sixFretGuitarNoteTapBlackRight,
        sixFretGuitarNoteTapWhiteLeft, sixFretGuitarNoteTapWhiteMiddle, sixFretGuitarNoteTapWhiteRight, sixFretGuitarNoteTapOpen,
        sixFretGuitarSustainLeft, sixFretGuitarSustainMiddle, sixFretGuitarSustainRight, sixFretGuitarSustainOpen,
        sixFretGuitarSustainSpPhrase, sixFretGuitarSustainSpPhraseActive, sixFretGuitarSustainSpActive,
        sixFretGuitarStrikerBaseBlackLeft, sixFretGuitarStrikerBaseBlackMiddle, sixFretGuitarStrikerBaseBlackRight,
        sixFretGuitarStrikerBaseWhiteLeft, sixFretGuitarStrikerBaseWhiteMiddle, sixFretGuitarStrikerBaseWhiteRight,
        guitarNoteGreen, guitarNoteRed, guitarNoteYellow, guitarNoteBlue, guitarNoteOrange, guitarNoteOpen,
        guitarNoteSpPhrase, guitarNoteSpPhraseActive, guitarNoteSpActive,
        guitarNoteAnimGreen, guitarNoteAnimRed, guitarNoteAnimYellow, guitarNoteAnimBlue, guitarNoteAnimOrange, guitarNoteAnimOpen,
        guitarNoteAnimSpPhrase, guitarNoteAnimSpPhraseActive, guitarNoteAnimSpActive,
        guitarSustainGreen, guitarSustainRed, guitarSustainYellow, guitarSustainBlue, guitarSustainOrange, guitarSustainOpen,
        guitarSustainSpPhrase, guitarSustainSpPhraseActive, guitarSustainSpActive,
        guitarStrikerCoverGreen, guitarStrikerCoverRed, guitarStrikerCoverYellow, guitarStrikerCoverBlue, guitarStrikerCoverOrange,
        guitarStrikerHeadCoverGreen, guitarStrikerHeadCoverRed, guitarStrikerHeadCoverYellow, guitarStrikerHeadCoverBlue,
        guitarStrikerHeadCoverOrange, guitarStrikerHeadLightGreen, guitarStrikerHeadLightRed, guitarStrikerHeadLightYellow,
        guitarStrikerHeadLightBlue, guitarStrikerHeadLightOrange, guitarStrikerHeadLightOpen,
        guitarStrikerBaseGreen, guitarStrikerBaseRed, guitarStrikerBaseYellow, guitarStrikerBaseBlue, guitarStrikerBaseOrange,
        drumNoteTomRed, drumNoteTomYellow, drumNoteTomBlue, drumNoteTomGreen, drumNoteTomSpPhrase, drumNoteTomSpPhraseActive,
        drumNoteTomSpActive, drumNoteCymRed, drumNoteCymYellow, drumNoteCymBlue, drumNoteCymGreen, drumNoteCymSpPhrase,
        drumNoteCymSpPhraseActive, drumNoteCymSpActive, drumNoteKick, drumNoteKickSpPhrase, drumNoteKickSpPhraseActive,
        drumNoteKickSpActive, drumNoteAnimKick, drumNoteAnimKickSpPhrase, drumNoteAnimKickSpPhraseActive,
        drumsNoteKickOverlaySpPhrase, drumNoteAnimKickSpActive, drumNoteAnimTomRed, drumNoteAnimTomYellow, drumNoteAnimTomBlue,
        drumNoteAnimTomGreen, drumNoteAnimTomSpPhrase, drumNoteAnimTomSpPhraseActive, drumNoteAnimTomSpActive,
        drumNoteAnimCymRed, drumNoteAnimCymYellow, drumNoteAnimCymBlue, drumNoteAnimCymGreen, drumNoteAnimCymSpPhrase,
        drumNoteAnimCymSpPhraseActive, drumNoteAnimCymSpActive,
        drumStrikerCoverRed, drumStrikerCoverYellow, drumStrikerCoverBlue, drumStrikerCoverGreen,
        drumStrikerHeadCoverRed, drumStrikerHeadCoverYellow, drumStrikerHeadCoverBlue, drumStrikerHeadCoverGreen,
        drumStrikerHeadLightRed, drumStrikerHeadLightYellow, drumStrikerHeadLightBlue, drumStrikerHeadLightGreen,
        drumStrikerHeadLightKick, drumStrikerBaseRed, drumStrikerBaseYellow, drumStrikerBaseBlue, drumStrikerBaseGreen,
        generalSp, generalSpActive, spActivationAnimationFlash, spActivationAnimation, spBarColor, spBarElec, spBarArrow,
        strikerHitFlameOpen, strikerHitFlameKick, strikerHitFlame, strikerHitFlameSpActive, strikerHitParticle,
        strikerHitParticleSpActive, strikerHoldSpark, strikerHoldSparkSpActive,
        comboOne, comboTwo, comboThree, comboFour, comboSpActive, comboTwoGlow, comboThreeGlow, comboFourGlow, comboSpActiveGlow;

    /// <summary>
    /// Ordered pairs of name fragment and hex color. DefaultColor takes the first fragment found in
    /// a field name, so the longer Sp entries come before plain "Sp" and before the lane colors.
    /// For example, drumNoteKickSpPhrase matches "SpPhrase" before "Kick" and gets #FFFFFF, not
    /// #FF8000.
    /// </summary>
    private static readonly string[,] Defaults =
    {
        { "SpActive", "#00C8FF" }, { "SpPhrase", "#FFFFFF" }, { "Sp", "#00C8FF" }, { "Open", "#BB00FF" }, { "HOPO", "#FFFFFF" },
        { "Kick", "#FF8000" }, { "Green", "#00FF00" }, { "Red", "#FF0000" }, { "Yellow", "#FFFF00" }, { "Blue", "#008AFF" },
        { "Orange", "#FFB300" }, { "Black", "#202020" }, { "White", "#FFFFFF" }, { "One", "#FFFFFF" }, { "Two", "#FFB300" },
        { "Three", "#00FF00" }, { "Four", "#BB00FF" }
    };

    /// <summary>
    /// Creates a new StringGameSetting for every public field, so a fresh instance holds only
    /// defaults.
    /// </summary>
    public ColorSettings()
    {
        foreach (FieldInfo field in Fields)
        {
            field.SetValue(this, new StringGameSetting(null, field.Name, DefaultColor(field.Name)));
        }
    }

    /// <summary>
    /// Reflected again on each access; nothing here depends on the order in which the fields come
    /// back.
    /// </summary>
    private static FieldInfo[] Fields => typeof(ColorSettings).GetFields(BindingFlags.Instance | BindingFlags.Public);

    /// <summary>
    /// A missing file is not an error: the caller gets the defaults. The path is
    /// persistentDataPath/Colors/name.ini, so name is a bare file name without its extension.
    /// </summary>
    public static ColorSettings Load(string name)
    {
        ColorSettings settings = new ColorSettings();
        string path = Path.Combine(Application.persistentDataPath, "Colors", name + ".ini");
        if (File.Exists(path))
        {
            // Every setting reads from the same open parser, which is closed only after the last
            // field has read.
            INIParser parser = new INIParser();
            parser.Open(path);
            foreach (FieldInfo field in Fields)
            {
                ((StringGameSetting)field.GetValue(settings)).ReadIni(parser, "colors");
            }
            parser.Close();
        }
        return settings;
    }

    /// <summary>
    /// Matching is ordinal and case-sensitive. spBarColor finds no fragment, because its "sp" is
    /// lowercase, and falls back to #FFFFFF, while generalSpActive hits "SpActive" and gets
    /// #00C8FF. Names with no listed fragment, such as strikerHitFlame, also get white.
    /// </summary>
    private static string DefaultColor(string name)
    {
        for (int i = 0; i < Defaults.GetLength(0); i++)
        {
            if (name.Contains(Defaults[i, 0]))
            {
                return Defaults[i, 1];
            }
        }
        return "#FFFFFF";
    }
}
