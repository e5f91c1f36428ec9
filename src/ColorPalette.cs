/*
 * Turns a named color profile into Unity Color values for notes, sustains, strikers, Sp effects,
 * striker flames and combo visuals. ColorSettings supplies one entry per visual element.
 * InitializeColorSettings converts each entry's CurrentValue with CHUtility.HexColorToColor into a
 * matching public Color field, then FillColorArrays copies groups of those fields into
 * fixed-length arrays indexed by lane. FromProfile runs the load, convert and fill steps in one
 * call, so the caller gets a populated palette. When cUtilityClass.useColorProfile is set,
 * initialization also writes the five-fret guitar values as hex strings into cUtilityClass, which
 * lives outside the palette and keeps whatever the last initialized palette wrote.
 */
using StrikeCore;
using UnityEngine;

/// <summary>
/// Every color is a plain public field, so any caller can read or overwrite it. A palette built
/// with new and never initialized holds default(Color) in every field and every array slot. Color
/// is a struct, so each array slot holds its own copy. Writing a single field after initialization
/// does not change the matching array slot until FillColorArrays runs again, and only
/// InitializeColorSettings calls it.
/// </summary>
public class ColorPalette
{
    /// <summary>
    /// Six-fret note colors for the three black lanes, the three white lanes and open.
    /// FillColorArrays places them at indexes 0 to 6 of SixFretNoteColors in this declaration
    /// order.
    /// </summary>
    public Color SixFretGuitarNoteBlackLeft;
    public Color SixFretGuitarNoteBlackMiddle;
    public Color SixFretGuitarNoteBlackRight;
    public Color SixFretGuitarNoteWhiteLeft;
    public Color SixFretGuitarNoteWhiteMiddle;
    public Color SixFretGuitarNoteWhiteRight;
    public Color SixFretGuitarNoteOpen;
    /// <summary>
    /// The Sp and Hopo variants are kept only as single fields. No array slot is filled from them,
    /// so callers must read them by name.
    /// </summary>
    public Color SixFretGuitarNoteSpPhrase;
    public Color SixFretGuitarNoteSpPhraseActive;
    public Color SixFretGuitarNoteSpActive;
    public Color SixFretGuitarNoteHopo;
    /// <summary>
    /// Tap colors follow the same seven-slot order as the plain six-fret notes, with open at index
    /// 6 of SixFretTapNoteColors.
    /// </summary>
    public Color SixFretGuitarNoteTapBlackLeft;
    public Color SixFretGuitarNoteTapBlackMiddle;
    public Color SixFretGuitarNoteTapBlackRight;
    public Color SixFretGuitarNoteTapWhiteLeft;
    public Color SixFretGuitarNoteTapWhiteMiddle;
    public Color SixFretGuitarNoteTapWhiteRight;
    public Color SixFretGuitarNoteTapOpen;
    /// <summary>
    /// Sustains have no black and white split. Left, middle, right and open fill
    /// SixFretSustainColors indexes 0 to 3, so open sits at 3 here but at 6 in the note and tap
    /// arrays.
    /// </summary>
    public Color SixFretGuitarSustainLeft;
    public Color SixFretGuitarSustainMiddle;
    public Color SixFretGuitarSustainRight;
    public Color SixFretGuitarSustainOpen;
    public Color SixFretGuitarSustainSpPhrase;
    public Color SixFretGuitarSustainSpPhraseActive;
    public Color SixFretGuitarSustainSpActive;
    /// <summary>
    /// Six striker base colors with no open entry. They fill SixFretStrikerBaseColors indexes 0 to
    /// 5.
    /// </summary>
    public Color SixFretStrikerBaseBlackLeft;
    public Color SixFretStrikerBaseBlackMiddle;
    public Color SixFretStrikerBaseBlackRight;
    public Color SixFretStrikerBaseWhiteLeft;
    public Color SixFretStrikerBaseWhiteMiddle;
    public Color SixFretStrikerBaseWhiteRight;
    /// <summary>
    /// Five-fret guitar colors use one lane order throughout: green 0, red 1, yellow 2, blue 3,
    /// orange 4, and open 5 wherever an array has a sixth slot.
    /// </summary>
    public Color guitarNoteGreen;
    public Color guitarNoteRed;
    public Color guitarNoteYellow;
    public Color guitarNoteBlue;
    public Color guitarNoteOrange;
    public Color guitarNoteOpen;
    /// <summary>
    /// The Sp note colors are scalar only and are never copied into GuitarNoteColors.
    /// </summary>
    public Color GuitarNoteSpPhraseActive;
    public Color GuitarNoteSpPhrase;
    public Color GuitarNoteSpActive;
    /// <summary>
    /// Animation colors mirror the note colors lane for lane and fill GuitarNoteAnimColors. The
    /// three Sp animation colors stay scalar.
    /// </summary>
    public Color GuitarNoteAnimGreen;
    public Color GuitarNoteAnimRed;
    public Color GuitarNoteAnimYellow;
    public Color GuitarNoteAnimBlue;
    public Color GuitarNoteAnimOrange;
    public Color GuitarNoteAnimOpen;
    public Color GuitarNoteAnimSpPhraseActive;
    public Color GuitarNoteAnimSpPhrase;
    public Color GuitarNoteAnimSpActive;
    /// <summary>
    /// Sustain colors fill GuitarSustainColors with open at index 5. The Sp sustain colors are not
    /// copied into any array.
    /// </summary>
    public Color GuitarSustainGreen;
    public Color GuitarSustainRed;
    public Color GuitarSustainYellow;
    public Color GuitarSustainBlue;
    public Color GuitarSustainOrange;
    public Color GuitarSustainOpen;
    public Color GuitarSustainSpPhraseActive;
    public Color GuitarSustainSpPhrase;
    public Color GuitarSustainSpActive;
    /// <summary>
    /// The striker cover colors feed fretColors, not an array named after covers. No open cover
    /// field exists, so FillColorArrays puts Color.white in that array's index 5.
    /// </summary>
    public Color GuitarStrikerCoverGreen;
    public Color GuitarStrikerCoverRed;
    public Color GuitarStrikerCoverYellow;
    public Color GuitarStrikerCoverBlue;
    public Color GuitarStrikerCoverOrange;
    /// <summary>
    /// Head cover colors fill GuitarStrikerHeadCoverColors. As with the covers, index 5 gets
    /// Color.white rather than a configured value.
    /// </summary>
    public Color GuitarStrikerHeadCoverGreen;
    public Color GuitarStrikerHeadCoverRed;
    public Color GuitarStrikerHeadCoverYellow;
    public Color GuitarStrikerHeadCoverBlue;
    public Color GuitarStrikerHeadCoverOrange;
    /// <summary>
    /// Head lights are the only five-fret striker group with a configured open color, so index 5 of
    /// GuitarStrikerHeadLightColors comes from GuitarStrikerHeadLightOpen.
    /// </summary>
    public Color GuitarStrikerHeadLightGreen;
    public Color GuitarStrikerHeadLightRed;
    public Color GuitarStrikerHeadLightYellow;
    public Color GuitarStrikerHeadLightBlue;
    public Color GuitarStrikerHeadLightOrange;
    public Color GuitarStrikerHeadLightOpen;
    /// <summary>
    /// Base colors fill GuitarStrikerBaseColors, whose index 5 is set to Color.white.
    /// </summary>
    public Color GuitarStrikerBaseGreen;
    public Color GuitarStrikerBaseRed;
    public Color GuitarStrikerBaseYellow;
    public Color GuitarStrikerBaseBlue;
    public Color GuitarStrikerBaseOrange;
    /// <summary>
    /// Drum lane colors use the order red 0, yellow 1, blue 2, green 3 in every drum array. This
    /// differs from the guitar order, where green is 0.
    /// </summary>
    public Color DrumNoteTomRed;
    public Color DrumNoteTomYellow;
    public Color DrumNoteTomBlue;
    public Color DrumNoteTomGreen;
    /// <summary>
    /// The tom and cymbal Sp colors are scalar only. The drum arrays hold just the four lane
    /// colors.
    /// </summary>
    public Color DrumNoteTomSpPhraseActive;
    public Color DrumNoteTomSpPhrase;
    public Color DrumNoteTomSpActive;
    public Color DrumNoteCymRed;
    public Color DrumNoteCymYellow;
    public Color DrumNoteCymBlue;
    public Color DrumNoteCymGreen;
    public Color DrumNoteCymSpPhraseActive;
    public Color DrumNoteCymSpPhrase;
    public Color DrumNoteCymSpActive;
    /// <summary>
    /// Kick colors have no slot in any drum array, which all stop at four lanes, so callers read
    /// these fields directly.
    /// </summary>
    public Color DrumNoteKick;
    public Color DrumNoteKickSpPhrase;
    public Color DrumNoteKickSpPhraseActive;
    public Color DrumNoteKickSpActive;
    public Color DrumNoteAnimKick;
    public Color DrumNoteAnimKickSpPhraseActive;
    public Color DrumNoteAnimKickSpPhrase;
    public Color DrumNoteAnimKickSpActive;
    /// <summary>
    /// Filled from the drumsNoteKickOverlaySpPhrase setting. This is the only overlay color in the
    /// palette.
    /// </summary>
    public Color DrumsNoteKickOverlaySpPhrase;
    /// <summary>
    /// Tom and cymbal animation colors fill DrumAnimTomColors and DrumAnimCymColors in the red,
    /// yellow, blue, green order. Their Sp entries stay scalar.
    /// </summary>
    public Color DrumNoteAnimTomRed;
    public Color DrumNoteAnimTomYellow;
    public Color DrumNoteAnimTomBlue;
    public Color DrumNoteAnimTomGreen;
    public Color DrumNoteAnimTomSpPhraseActive;
    public Color DrumNoteAnimTomSpPhrase;
    public Color DrumNoteAnimTomSpActive;
    public Color DrumNoteAnimCymRed;
    public Color DrumNoteAnimCymYellow;
    public Color DrumNoteAnimCymBlue;
    public Color DrumNoteAnimCymGreen;
    public Color DrumNoteAnimCymSpPhraseActive;
    public Color DrumNoteAnimCymSpPhrase;
    public Color DrumNoteAnimCymSpActive;
    /// <summary>
    /// Each drum striker group (cover, head cover, head light, base) fills its own four-slot array
    /// in the red, yellow, blue, green order.
    /// </summary>
    public Color DrumStrikerCoverRed;
    public Color DrumStrikerCoverYellow;
    public Color DrumStrikerCoverBlue;
    public Color DrumStrikerCoverGreen;
    public Color DrumStrikerHeadCoverRed;
    public Color DrumStrikerHeadCoverYellow;
    public Color DrumStrikerHeadCoverBlue;
    public Color DrumStrikerHeadCoverGreen;
    public Color DrumStrikerHeadLightRed;
    public Color DrumStrikerHeadLightYellow;
    public Color DrumStrikerHeadLightBlue;
    public Color DrumStrikerHeadLightGreen;
    /// <summary>
    /// Converted from settings but never copied into DrumStrikerHeadLightColors, whose four slots
    /// hold only the pad lanes.
    /// </summary>
    public Color DrumStrikerHeadLightKick;
    public Color DrumStrikerBaseRed;
    public Color DrumStrikerBaseYellow;
    public Color DrumStrikerBaseBlue;
    public Color DrumStrikerBaseGreen;
    /// <summary>
    /// General Sp, Sp activation and Sp bar colors are single values with no array form.
    /// </summary>
    public Color GeneralSp;
    public Color GeneralSpActive;
    public Color SpActivationAnimationFlash;
    public Color SpActivationAnimation;
    public Color SpBarColor;
    public Color SpBarElec;
    public Color SpBarArrow;
    /// <summary>
    /// The field and setting names differ here. openHitColor is read from strikerHitFlameOpen,
    /// strikerFlame from strikerHitFlame, and strikerFlameSP from strikerHitFlameSpActive.
    /// </summary>
    public Color openHitColor;
    public Color StrikerHitFlameKick;
    public Color strikerFlame;
    public Color strikerFlameSP;
    public Color StrikerHitParticle;
    public Color StrikerHitParticleSpActive;
    public Color StrikerHoldSpark;
    public Color StrikerHoldSparkSpActive;
    /// <summary>
    /// Combo colors are single values. Glow variants exist for two, three, four and SpActive, but
    /// not for ComboOne.
    /// </summary>
    public Color ComboOne;
    public Color ComboTwo;
    public Color ComboThree;
    public Color ComboFour;
    public Color ComboSpActive;
    public Color ComboTwoGlow;
    public Color ComboThreeGlow;
    public Color ComboFourGlow;
    public Color ComboSpActiveGlow;

    /// <summary>
    /// Copies the scalar fields into the lane-indexed arrays in place. It reuses the array
    /// instances created by the field initializers, so any code holding a reference to one of them
    /// sees the new values after a later InitializeColorSettings. It must run after the fields are
    /// set; run earlier, it would copy previous or default colors. Each write targets a fixed
    /// index, so if a public array is replaced with a shorter one, the matching write throws
    /// IndexOutOfRangeException.
    /// </summary>
    private void FillColorArrays()
    {
        // Example: a six-fret note on the white middle lane reads SixFretNoteColors[4], which
        // holds SixFretGuitarNoteWhiteMiddle as it stood when this copy ran.
        SixFretNoteColors[0] = SixFretGuitarNoteBlackLeft;
        SixFretNoteColors[1] = SixFretGuitarNoteBlackMiddle;
        SixFretNoteColors[2] = SixFretGuitarNoteBlackRight;
        SixFretNoteColors[3] = SixFretGuitarNoteWhiteLeft;
        SixFretNoteColors[4] = SixFretGuitarNoteWhiteMiddle;
        SixFretNoteColors[5] = SixFretGuitarNoteWhiteRight;
        SixFretNoteColors[6] = SixFretGuitarNoteOpen;

        // Taps use the same index meaning as SixFretNoteColors, so a lane index can be used on
        // either array unchanged.
        SixFretTapNoteColors[0] = SixFretGuitarNoteTapBlackLeft;
        SixFretTapNoteColors[1] = SixFretGuitarNoteTapBlackMiddle;
        SixFretTapNoteColors[2] = SixFretGuitarNoteTapBlackRight;
        SixFretTapNoteColors[3] = SixFretGuitarNoteTapWhiteLeft;
        SixFretTapNoteColors[4] = SixFretGuitarNoteTapWhiteMiddle;
        SixFretTapNoteColors[5] = SixFretGuitarNoteTapWhiteRight;
        SixFretTapNoteColors[6] = SixFretGuitarNoteTapOpen;

        // Only four slots: left, middle and right with no black or white distinction, then open at
        // index 3. A lane index from the seven-slot note arrays cannot be used here unchanged.
        SixFretSustainColors[0] = SixFretGuitarSustainLeft;
        SixFretSustainColors[1] = SixFretGuitarSustainMiddle;
        SixFretSustainColors[2] = SixFretGuitarSustainRight;
        SixFretSustainColors[3] = SixFretGuitarSustainOpen;

        // Six slots with no open entry. Index 6, the open slot in the note arrays, has no
        // counterpart here.
        SixFretStrikerBaseColors[0] = SixFretStrikerBaseBlackLeft;
        SixFretStrikerBaseColors[1] = SixFretStrikerBaseBlackMiddle;
        SixFretStrikerBaseColors[2] = SixFretStrikerBaseBlackRight;
        SixFretStrikerBaseColors[3] = SixFretStrikerBaseWhiteLeft;
        SixFretStrikerBaseColors[4] = SixFretStrikerBaseWhiteMiddle;
        SixFretStrikerBaseColors[5] = SixFretStrikerBaseWhiteRight;

        // Example: guitar lane 2 resolves to yellow in GuitarNoteColors, GuitarNoteAnimColors,
        // GuitarSustainColors, fretColors, GuitarStrikerHeadCoverColors,
        // GuitarStrikerHeadLightColors and GuitarStrikerBaseColors, because all seven follow the
        // same order.
        GuitarNoteColors[0] = guitarNoteGreen;
        GuitarNoteColors[1] = guitarNoteRed;
        GuitarNoteColors[2] = guitarNoteYellow;
        GuitarNoteColors[3] = guitarNoteBlue;
        GuitarNoteColors[4] = guitarNoteOrange;
        GuitarNoteColors[5] = guitarNoteOpen;

        GuitarNoteAnimColors[0] = GuitarNoteAnimGreen;
        GuitarNoteAnimColors[1] = GuitarNoteAnimRed;
        GuitarNoteAnimColors[2] = GuitarNoteAnimYellow;
        GuitarNoteAnimColors[3] = GuitarNoteAnimBlue;
        GuitarNoteAnimColors[4] = GuitarNoteAnimOrange;
        GuitarNoteAnimColors[5] = GuitarNoteAnimOpen;
        GuitarNoteAnimColors[0] = GuitarNoteAnimGreen;
        GuitarNoteAnimColors[1] = GuitarNoteAnimRed;
        GuitarNoteAnimColors[2] = GuitarNoteAnimYellow;
        GuitarNoteAnimColors[3] = GuitarNoteAnimBlue;
        GuitarNoteAnimColors[4] = GuitarNoteAnimOrange;
        GuitarNoteAnimColors[5] = GuitarNoteAnimOpen;

        GuitarSustainColors[0] = GuitarSustainGreen;
        GuitarSustainColors[1] = GuitarSustainRed;
        GuitarSustainColors[2] = GuitarSustainYellow;
        GuitarSustainColors[3] = GuitarSustainBlue;
        GuitarSustainColors[4] = GuitarSustainOrange;
        GuitarSustainColors[5] = GuitarSustainOpen;



        // fretColors is filled from the GuitarStrikerCover fields.
        fretColors[0] = GuitarStrikerCoverGreen;
        fretColors[1] = GuitarStrikerCoverRed;
        fretColors[2] = GuitarStrikerCoverYellow;
        fretColors[3] = GuitarStrikerCoverBlue;
        fretColors[4] = GuitarStrikerCoverOrange;
        // Color.white is opaque white, (1, 1, 1, 1). No profile setting is read for this slot, so
        // the open cover color cannot be changed through ColorSettings.
        fretColors[5] = Color.white;

        GuitarStrikerHeadCoverColors[0] = GuitarStrikerHeadCoverGreen;
        GuitarStrikerHeadCoverColors[1] = GuitarStrikerHeadCoverRed;
        GuitarStrikerHeadCoverColors[2] = GuitarStrikerHeadCoverYellow;
        GuitarStrikerHeadCoverColors[3] = GuitarStrikerHeadCoverBlue;
        GuitarStrikerHeadCoverColors[4] = GuitarStrikerHeadCoverOrange;
        GuitarStrikerHeadCoverColors[5] = Color.white;

        // Unlike the cover, head cover and base arrays, slot 5 here is a configured color,
        // GuitarStrikerHeadLightOpen.
        GuitarStrikerHeadLightColors[0] = GuitarStrikerHeadLightGreen;
        GuitarStrikerHeadLightColors[1] = GuitarStrikerHeadLightRed;
        GuitarStrikerHeadLightColors[2] = GuitarStrikerHeadLightYellow;
        GuitarStrikerHeadLightColors[3] = GuitarStrikerHeadLightBlue;
        GuitarStrikerHeadLightColors[4] = GuitarStrikerHeadLightOrange;
        GuitarStrikerHeadLightColors[5] = GuitarStrikerHeadLightOpen;

        // Base colors end with the same fixed Color.white open slot as fretColors and the head
        // covers.
        GuitarStrikerBaseColors[0] = GuitarStrikerBaseGreen;
        GuitarStrikerBaseColors[1] = GuitarStrikerBaseRed;
        GuitarStrikerBaseColors[2] = GuitarStrikerBaseYellow;
        GuitarStrikerBaseColors[3] = GuitarStrikerBaseBlue;
        GuitarStrikerBaseColors[4] = GuitarStrikerBaseOrange;
        GuitarStrikerBaseColors[5] = Color.white;

        // Example: drum lane 3 reads green from every drum array here, while guitar index 3 would
        // be blue.
        DrumTomColors[0] = DrumNoteTomRed;
        DrumTomColors[1] = DrumNoteTomYellow;
        DrumTomColors[2] = DrumNoteTomBlue;
        DrumTomColors[3] = DrumNoteTomGreen;

        DrumCymColors[0] = DrumNoteCymRed;
        DrumCymColors[1] = DrumNoteCymYellow;
        DrumCymColors[2] = DrumNoteCymBlue;
        DrumCymColors[3] = DrumNoteCymGreen;

        // The animation arrays keep the tom and cymbal split of the note arrays above and use the
        // same lane order.
        DrumAnimTomColors[0] = DrumNoteAnimTomRed;
        DrumAnimTomColors[1] = DrumNoteAnimTomYellow;
        DrumAnimTomColors[2] = DrumNoteAnimTomBlue;
        DrumAnimTomColors[3] = DrumNoteAnimTomGreen;

        DrumAnimCymColors[0] = DrumNoteAnimCymRed;
        DrumAnimCymColors[1] = DrumNoteAnimCymYellow;
        DrumAnimCymColors[2] = DrumNoteAnimCymBlue;
        DrumAnimCymColors[3] = DrumNoteAnimCymGreen;

        // The four striker arrays below share the drum lane order. None of them stores the kick
        // head light.
        DrumStrikerCoverColors[0] = DrumStrikerCoverRed;
        DrumStrikerCoverColors[1] = DrumStrikerCoverYellow;
        DrumStrikerCoverColors[2] = DrumStrikerCoverBlue;
        DrumStrikerCoverColors[3] = DrumStrikerCoverGreen;

        DrumStrikerHeadCoverColors[0] = DrumStrikerHeadCoverRed;
        DrumStrikerHeadCoverColors[1] = DrumStrikerHeadCoverYellow;
        DrumStrikerHeadCoverColors[2] = DrumStrikerHeadCoverBlue;
        DrumStrikerHeadCoverColors[3] = DrumStrikerHeadCoverGreen;

        DrumStrikerHeadLightColors[0] = DrumStrikerHeadLightRed;
        DrumStrikerHeadLightColors[1] = DrumStrikerHeadLightYellow;
        DrumStrikerHeadLightColors[2] = DrumStrikerHeadLightBlue;
        DrumStrikerHeadLightColors[3] = DrumStrikerHeadLightGreen;

        DrumStrikerBaseColors[0] = DrumStrikerBaseRed;
        DrumStrikerBaseColors[1] = DrumStrikerBaseYellow;
        DrumStrikerBaseColors[2] = DrumStrikerBaseBlue;
        DrumStrikerBaseColors[3] = DrumStrikerBaseGreen;
    }

    /// <summary>
    /// The lengths fix how many lanes each array serves. Six-fret notes and taps have 7 slots (six
    /// lanes plus open), six-fret sustains 4, six-fret striker bases 6, the five-fret guitar arrays
    /// 6, and the drum arrays 4. Field initializers run at construction, so the arrays exist before
    /// InitializeColorSettings reaches FillColorArrays.
    /// </summary>
    public Color[] SixFretNoteColors = new Color[7];
    public Color[] SixFretTapNoteColors = new Color[7];
    public Color[] SixFretSustainColors = new Color[4];
    public Color[] SixFretStrikerBaseColors = new Color[6];
    public Color[] GuitarNoteColors = new Color[6];
    public Color[] GuitarNoteAnimColors = new Color[6];
    public Color[] GuitarSustainColors = new Color[6];
    /// <summary>
    /// Filled from the GuitarStrikerCover fields, with index 5 set to Color.white.
    /// </summary>
    public Color[] fretColors = new Color[6];
    public Color[] GuitarStrikerHeadCoverColors = new Color[6];
    public Color[] GuitarStrikerHeadLightColors = new Color[6];
    public Color[] GuitarStrikerBaseColors = new Color[6];
    public Color[] DrumTomColors = new Color[4];
    public Color[] DrumCymColors = new Color[4];
    public Color[] DrumAnimTomColors = new Color[4];
    public Color[] DrumAnimCymColors = new Color[4];
    public Color[] DrumStrikerCoverColors = new Color[4];
    public Color[] DrumStrikerHeadCoverColors = new Color[4];
    public Color[] DrumStrikerHeadLightColors = new Color[4];
    public Color[] DrumStrikerBaseColors = new Color[4];

    /// <summary>
    /// Reads each entry from colorSettings by its CurrentValue and converts it with
    /// CHUtility.HexColorToColor into the matching field, passing 1 as the second argument every
    /// time, then fills the arrays. The conversions do not depend on one another's order. Only the
    /// final FillColorArrays call must come after all of them. Calling this again on the same
    /// palette re-reads every entry and refreshes the existing arrays in place.
    /// </summary>
    public void InitializeColorSettings(ColorSettings colorSettings)
    {
        // In this six-fret block, each settings member matches its field apart from the case of
        // the first letter. The one exception is sixFretGuitarNoteHOPO, which fills
        // SixFretGuitarNoteHopo.
        SixFretGuitarNoteBlackLeft = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteBlackLeft.CurrentValue, 1);
        SixFretGuitarNoteBlackMiddle = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteBlackMiddle.CurrentValue, 1);
        SixFretGuitarNoteBlackRight = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteBlackRight.CurrentValue, 1);
        SixFretGuitarNoteWhiteLeft = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteWhiteLeft.CurrentValue, 1);
        SixFretGuitarNoteWhiteMiddle = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteWhiteMiddle.CurrentValue, 1);
        SixFretGuitarNoteWhiteRight = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteWhiteRight.CurrentValue, 1);
        SixFretGuitarNoteOpen = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteOpen.CurrentValue, 1);
        SixFretGuitarNoteSpPhrase = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteSpPhrase.CurrentValue, 1);
        SixFretGuitarNoteSpPhraseActive = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteSpPhraseActive.CurrentValue, 1);
        SixFretGuitarNoteSpActive = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteSpActive.CurrentValue, 1);
        SixFretGuitarNoteHopo = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteHOPO.CurrentValue, 1);
        SixFretGuitarNoteTapBlackLeft = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteTapBlackLeft.CurrentValue, 1);
        SixFretGuitarNoteTapBlackMiddle = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteTapBlackMiddle.CurrentValue, 1);
        SixFretGuitarNoteTapBlackRight = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteTapBlackRight.CurrentValue, 1);
        SixFretGuitarNoteTapWhiteLeft = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteTapWhiteLeft.CurrentValue, 1);
        SixFretGuitarNoteTapWhiteMiddle = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteTapWhiteMiddle.CurrentValue, 1);
        SixFretGuitarNoteTapWhiteRight = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteTapWhiteRight.CurrentValue, 1);
        SixFretGuitarNoteTapOpen = CHUtility.HexColorToColor(colorSettings.sixFretGuitarNoteTapOpen.CurrentValue, 1);
        SixFretGuitarSustainLeft = CHUtility.HexColorToColor(colorSettings.sixFretGuitarSustainLeft.CurrentValue, 1);
        SixFretGuitarSustainMiddle = CHUtility.HexColorToColor(colorSettings.sixFretGuitarSustainMiddle.CurrentValue, 1);
        SixFretGuitarSustainRight = CHUtility.HexColorToColor(colorSettings.sixFretGuitarSustainRight.CurrentValue, 1);
        SixFretGuitarSustainOpen = CHUtility.HexColorToColor(colorSettings.sixFretGuitarSustainOpen.CurrentValue, 1);
        SixFretGuitarSustainSpPhrase = CHUtility.HexColorToColor(colorSettings.sixFretGuitarSustainSpPhrase.CurrentValue, 1);
        SixFretGuitarSustainSpPhraseActive = CHUtility.HexColorToColor(colorSettings.sixFretGuitarSustainSpPhraseActive.CurrentValue, 1);
        SixFretGuitarSustainSpActive = CHUtility.HexColorToColor(colorSettings.sixFretGuitarSustainSpActive.CurrentValue, 1);
        // The settings names include Guitar (sixFretGuitarStrikerBase...), while the fields drop
        // it (SixFretStrikerBase...).
        SixFretStrikerBaseBlackLeft = CHUtility.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseBlackLeft.CurrentValue, 1);
        SixFretStrikerBaseBlackMiddle = CHUtility.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseBlackMiddle.CurrentValue, 1);
        SixFretStrikerBaseBlackRight = CHUtility.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseBlackRight.CurrentValue, 1);
        SixFretStrikerBaseWhiteLeft = CHUtility.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseWhiteLeft.CurrentValue, 1);
        SixFretStrikerBaseWhiteMiddle = CHUtility.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseWhiteMiddle.CurrentValue, 1);
        SixFretStrikerBaseWhiteRight = CHUtility.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseWhiteRight.CurrentValue, 1);
        // The five-fret note colors are converted before the branch below. The branch itself does
        // not read these fields; it works on the raw setting values.
        guitarNoteGreen = CHUtility.HexColorToColor(colorSettings.guitarNoteGreen.CurrentValue, 1);
        guitarNoteRed = CHUtility.HexColorToColor(colorSettings.guitarNoteRed.CurrentValue, 1);
        guitarNoteYellow = CHUtility.HexColorToColor(colorSettings.guitarNoteYellow.CurrentValue, 1);
        guitarNoteBlue = CHUtility.HexColorToColor(colorSettings.guitarNoteBlue.CurrentValue, 1);
        guitarNoteOrange = CHUtility.HexColorToColor(colorSettings.guitarNoteOrange.CurrentValue, 1);
        guitarNoteOpen = CHUtility.HexColorToColor(colorSettings.guitarNoteOpen.CurrentValue, 1);

        // The five-fret note values are published onto cUtilityClass only when
        // cUtilityClass.useColorProfile is true. That state lives outside the palette, so with the
        // flag on, each initialized palette overwrites it. With the flag off, cUtilityClass keeps
        // what it held before.
        if (cUtilityClass.useColorProfile)
        {
            // These come from the raw setting values through HexColor.ToHexString with true as the
            // second argument, not from the Color fields just converted. Changing guitarNoteGreen
            // and the others afterwards does not affect these strings.
            cUtilityClass.greenFretColor = HexColor.ToHexString(colorSettings.guitarNoteGreen.CurrentValue, true);
            cUtilityClass.redFretColor = HexColor.ToHexString(colorSettings.guitarNoteRed.CurrentValue, true);
            cUtilityClass.yellowFretColor = HexColor.ToHexString(colorSettings.guitarNoteYellow.CurrentValue, true);
            cUtilityClass.blueFretColor = HexColor.ToHexString(colorSettings.guitarNoteBlue.CurrentValue, true);
            cUtilityClass.orangeFretColor = HexColor.ToHexString(colorSettings.guitarNoteOrange.CurrentValue, true);
            // strumColor takes the open-note setting value, the sixth member of the five-fret set.
            cUtilityClass.strumColor = HexColor.ToHexString(colorSettings.guitarNoteOpen.CurrentValue, true);

            // Logs the green value in the same form written to greenFretColor, once per
            // initialization while the flag is on.
            Debug.Log(HexColor.ToHexString(colorSettings.guitarNoteGreen.CurrentValue, true));
        }
        
        // Resumes the Color conversions. The Sp and animation entries below do not depend on the
        // branch above.
        GuitarNoteSpPhrase = CHUtility.HexColorToColor(colorSettings.guitarNoteSpPhrase.CurrentValue, 1);
        GuitarNoteSpPhraseActive = CHUtility.HexColorToColor(colorSettings.guitarNoteSpPhraseActive.CurrentValue, 1);
        GuitarNoteSpActive = CHUtility.HexColorToColor(colorSettings.guitarNoteSpActive.CurrentValue, 1);
        GuitarNoteAnimGreen = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimGreen.CurrentValue, 1);
        GuitarNoteAnimRed = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimRed.CurrentValue, 1);
        GuitarNoteAnimYellow = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimYellow.CurrentValue, 1);
        GuitarNoteAnimBlue = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimBlue.CurrentValue, 1);
        GuitarNoteAnimOrange = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimOrange.CurrentValue, 1);
        GuitarNoteAnimOpen = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimOpen.CurrentValue, 1);
        GuitarNoteAnimSpPhrase = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimSpPhrase.CurrentValue, 1);
        GuitarNoteAnimSpPhraseActive = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimSpPhraseActive.CurrentValue, 1);
        GuitarNoteAnimSpActive = CHUtility.HexColorToColor(colorSettings.guitarNoteAnimSpActive.CurrentValue, 1);
        GuitarSustainGreen = CHUtility.HexColorToColor(colorSettings.guitarSustainGreen.CurrentValue, 1);
        GuitarSustainRed = CHUtility.HexColorToColor(colorSettings.guitarSustainRed.CurrentValue, 1);
        GuitarSustainYellow = CHUtility.HexColorToColor(colorSettings.guitarSustainYellow.CurrentValue, 1);
        GuitarSustainBlue = CHUtility.HexColorToColor(colorSettings.guitarSustainBlue.CurrentValue, 1);
        GuitarSustainOrange = CHUtility.HexColorToColor(colorSettings.guitarSustainOrange.CurrentValue, 1);
        GuitarSustainOpen = CHUtility.HexColorToColor(colorSettings.guitarSustainOpen.CurrentValue, 1);
        GuitarSustainSpPhrase = CHUtility.HexColorToColor(colorSettings.guitarSustainSpPhrase.CurrentValue, 1);
        GuitarSustainSpPhraseActive = CHUtility.HexColorToColor(colorSettings.guitarSustainSpPhraseActive.CurrentValue, 1);
        GuitarSustainSpActive = CHUtility.HexColorToColor(colorSettings.guitarSustainSpActive.CurrentValue, 1);
        // The cover, head cover, head light and base conversions that follow are what
        // FillColorArrays later spreads into the five-fret striker arrays.
        GuitarStrikerCoverGreen = CHUtility.HexColorToColor(colorSettings.guitarStrikerCoverGreen.CurrentValue, 1);
        GuitarStrikerCoverRed = CHUtility.HexColorToColor(colorSettings.guitarStrikerCoverRed.CurrentValue, 1);
        GuitarStrikerCoverYellow = CHUtility.HexColorToColor(colorSettings.guitarStrikerCoverYellow.CurrentValue, 1);
        GuitarStrikerCoverBlue = CHUtility.HexColorToColor(colorSettings.guitarStrikerCoverBlue.CurrentValue, 1);
        GuitarStrikerCoverOrange = CHUtility.HexColorToColor(colorSettings.guitarStrikerCoverOrange.CurrentValue, 1);
        GuitarStrikerHeadCoverGreen = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadCoverGreen.CurrentValue, 1);
        GuitarStrikerHeadCoverRed = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadCoverRed.CurrentValue, 1);
        GuitarStrikerHeadCoverYellow = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadCoverYellow.CurrentValue, 1);
        GuitarStrikerHeadCoverBlue = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadCoverBlue.CurrentValue, 1);
        GuitarStrikerHeadCoverOrange = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadCoverOrange.CurrentValue, 1);

        GuitarStrikerHeadLightGreen = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadLightGreen.CurrentValue, 1);
        GuitarStrikerHeadLightRed = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadLightRed.CurrentValue, 1);
        GuitarStrikerHeadLightYellow = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadLightYellow.CurrentValue, 1);
        GuitarStrikerHeadLightBlue = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadLightBlue.CurrentValue, 1);
        GuitarStrikerHeadLightOrange = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadLightOrange.CurrentValue, 1);
        GuitarStrikerHeadLightOpen = CHUtility.HexColorToColor(colorSettings.guitarStrikerHeadLightOpen.CurrentValue, 1);
        GuitarStrikerBaseGreen = CHUtility.HexColorToColor(colorSettings.guitarStrikerBaseGreen.CurrentValue, 1);
        GuitarStrikerBaseRed = CHUtility.HexColorToColor(colorSettings.guitarStrikerBaseRed.CurrentValue, 1);
        GuitarStrikerBaseYellow = CHUtility.HexColorToColor(colorSettings.guitarStrikerBaseYellow.CurrentValue, 1);
        GuitarStrikerBaseBlue = CHUtility.HexColorToColor(colorSettings.guitarStrikerBaseBlue.CurrentValue, 1);
        GuitarStrikerBaseOrange = CHUtility.HexColorToColor(colorSettings.guitarStrikerBaseOrange.CurrentValue, 1);

        // Drum conversions for toms, cymbals, kick and their animation and Sp variants. Only the
        // four lane colors of each tom and cymbal group reach arrays.
        DrumNoteTomRed = CHUtility.HexColorToColor(colorSettings.drumNoteTomRed.CurrentValue, 1);
        DrumNoteTomYellow = CHUtility.HexColorToColor(colorSettings.drumNoteTomYellow.CurrentValue, 1);
        DrumNoteTomBlue = CHUtility.HexColorToColor(colorSettings.drumNoteTomBlue.CurrentValue, 1);
        DrumNoteTomGreen = CHUtility.HexColorToColor(colorSettings.drumNoteTomGreen.CurrentValue, 1);
        DrumNoteTomSpPhrase = CHUtility.HexColorToColor(colorSettings.drumNoteTomSpPhrase.CurrentValue, 1);
        DrumNoteTomSpPhraseActive = CHUtility.HexColorToColor(colorSettings.drumNoteTomSpPhraseActive.CurrentValue, 1);
        DrumNoteTomSpActive = CHUtility.HexColorToColor(colorSettings.drumNoteTomSpActive.CurrentValue, 1);
        DrumNoteCymRed = CHUtility.HexColorToColor(colorSettings.drumNoteCymRed.CurrentValue, 1);
        DrumNoteCymYellow = CHUtility.HexColorToColor(colorSettings.drumNoteCymYellow.CurrentValue, 1);
        DrumNoteCymBlue = CHUtility.HexColorToColor(colorSettings.drumNoteCymBlue.CurrentValue, 1);
        DrumNoteCymGreen = CHUtility.HexColorToColor(colorSettings.drumNoteCymGreen.CurrentValue, 1);
        DrumNoteCymSpPhrase = CHUtility.HexColorToColor(colorSettings.drumNoteCymSpPhrase.CurrentValue, 1);
        DrumNoteCymSpPhraseActive = CHUtility.HexColorToColor(colorSettings.drumNoteCymSpPhraseActive.CurrentValue, 1);
        DrumNoteCymSpActive = CHUtility.HexColorToColor(colorSettings.drumNoteCymSpActive.CurrentValue, 1);
        // Kick colors are converted here but stay scalar, since no drum array has a kick slot.
        DrumNoteKick = CHUtility.HexColorToColor(colorSettings.drumNoteKick.CurrentValue, 1);
        DrumNoteKickSpPhrase = CHUtility.HexColorToColor(colorSettings.drumNoteKickSpPhrase.CurrentValue, 1);
        DrumNoteKickSpPhraseActive = CHUtility.HexColorToColor(colorSettings.drumNoteKickSpPhraseActive.CurrentValue, 1);
        DrumNoteKickSpActive = CHUtility.HexColorToColor(colorSettings.drumNoteKickSpActive.CurrentValue, 1);
        DrumNoteAnimKick = CHUtility.HexColorToColor(colorSettings.drumNoteAnimKick.CurrentValue, 1);
        DrumNoteAnimKickSpPhrase = CHUtility.HexColorToColor(colorSettings.drumNoteAnimKickSpPhrase.CurrentValue, 1);
        DrumNoteAnimKickSpPhraseActive = CHUtility.HexColorToColor(colorSettings.drumNoteAnimKickSpPhraseActive.CurrentValue, 1);
        // Converted between the animation kick entries. Its position has no effect because none of
        // these conversions read another field.
        DrumsNoteKickOverlaySpPhrase = CHUtility.HexColorToColor(colorSettings.drumsNoteKickOverlaySpPhrase.CurrentValue, 1);
        DrumNoteAnimKickSpActive = CHUtility.HexColorToColor(colorSettings.drumNoteAnimKickSpActive.CurrentValue, 1);
        DrumNoteAnimTomRed = CHUtility.HexColorToColor(colorSettings.drumNoteAnimTomRed.CurrentValue, 1);
        DrumNoteAnimTomYellow = CHUtility.HexColorToColor(colorSettings.drumNoteAnimTomYellow.CurrentValue, 1);
        DrumNoteAnimTomBlue = CHUtility.HexColorToColor(colorSettings.drumNoteAnimTomBlue.CurrentValue, 1);
        DrumNoteAnimTomGreen = CHUtility.HexColorToColor(colorSettings.drumNoteAnimTomGreen.CurrentValue, 1);
        DrumNoteAnimTomSpPhrase = CHUtility.HexColorToColor(colorSettings.drumNoteAnimTomSpPhrase.CurrentValue, 1);
        DrumNoteAnimTomSpPhraseActive = CHUtility.HexColorToColor(colorSettings.drumNoteAnimTomSpPhraseActive.CurrentValue, 1);
        DrumNoteAnimTomSpActive = CHUtility.HexColorToColor(colorSettings.drumNoteAnimTomSpActive.CurrentValue, 1);
        DrumNoteAnimCymRed = CHUtility.HexColorToColor(colorSettings.drumNoteAnimCymRed.CurrentValue, 1);
        DrumNoteAnimCymYellow = CHUtility.HexColorToColor(colorSettings.drumNoteAnimCymYellow.CurrentValue, 1);
        DrumNoteAnimCymBlue = CHUtility.HexColorToColor(colorSettings.drumNoteAnimCymBlue.CurrentValue, 1);
        DrumNoteAnimCymGreen = CHUtility.HexColorToColor(colorSettings.drumNoteAnimCymGreen.CurrentValue, 1);
        DrumNoteAnimCymSpPhrase = CHUtility.HexColorToColor(colorSettings.drumNoteAnimCymSpPhrase.CurrentValue, 1);
        DrumNoteAnimCymSpPhraseActive = CHUtility.HexColorToColor(colorSettings.drumNoteAnimCymSpPhraseActive.CurrentValue, 1);
        DrumNoteAnimCymSpActive = CHUtility.HexColorToColor(colorSettings.drumNoteAnimCymSpActive.CurrentValue, 1);

        // Drum striker groups convert four pad lanes each, in the same red, yellow, blue, green
        // order the arrays use.
        DrumStrikerCoverRed = CHUtility.HexColorToColor(colorSettings.drumStrikerCoverRed.CurrentValue, 1);
        DrumStrikerCoverYellow = CHUtility.HexColorToColor(colorSettings.drumStrikerCoverYellow.CurrentValue, 1);
        DrumStrikerCoverBlue = CHUtility.HexColorToColor(colorSettings.drumStrikerCoverBlue.CurrentValue, 1);
        DrumStrikerCoverGreen = CHUtility.HexColorToColor(colorSettings.drumStrikerCoverGreen.CurrentValue, 1);

        DrumStrikerHeadCoverRed = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadCoverRed.CurrentValue, 1);
        DrumStrikerHeadCoverYellow = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadCoverYellow.CurrentValue, 1);
        DrumStrikerHeadCoverBlue = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadCoverBlue.CurrentValue, 1);
        DrumStrikerHeadCoverGreen = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadCoverGreen.CurrentValue, 1);

        DrumStrikerHeadLightRed = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadLightRed.CurrentValue, 1);
        DrumStrikerHeadLightYellow = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadLightYellow.CurrentValue, 1);
        DrumStrikerHeadLightBlue = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadLightBlue.CurrentValue, 1);
        DrumStrikerHeadLightGreen = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadLightGreen.CurrentValue, 1);
        // The kick head light is converted alongside the pad lanes but is reachable only through
        // this field.
        DrumStrikerHeadLightKick = CHUtility.HexColorToColor(colorSettings.drumStrikerHeadLightKick.CurrentValue, 1);

        DrumStrikerBaseRed = CHUtility.HexColorToColor(colorSettings.drumStrikerBaseRed.CurrentValue, 1);
        DrumStrikerBaseYellow = CHUtility.HexColorToColor(colorSettings.drumStrikerBaseYellow.CurrentValue, 1);
        DrumStrikerBaseBlue = CHUtility.HexColorToColor(colorSettings.drumStrikerBaseBlue.CurrentValue, 1);
        DrumStrikerBaseGreen = CHUtility.HexColorToColor(colorSettings.drumStrikerBaseGreen.CurrentValue, 1);


        // Sp-related single values for general use, activation and the bar.
        GeneralSp = CHUtility.HexColorToColor(colorSettings.generalSp.CurrentValue, 1);
        GeneralSpActive = CHUtility.HexColorToColor(colorSettings.generalSpActive.CurrentValue, 1);
        SpActivationAnimationFlash = CHUtility.HexColorToColor(colorSettings.spActivationAnimationFlash.CurrentValue, 1);
        SpActivationAnimation = CHUtility.HexColorToColor(colorSettings.spActivationAnimation.CurrentValue, 1);
        SpBarColor = CHUtility.HexColorToColor(colorSettings.spBarColor.CurrentValue, 1);
        SpBarElec = CHUtility.HexColorToColor(colorSettings.spBarElec.CurrentValue, 1);
        SpBarArrow = CHUtility.HexColorToColor(colorSettings.spBarArrow.CurrentValue, 1);


        // Striker flame, hit particle and hold spark colors. Three of these fields carry names
        // that differ from their settings, so match them by this code rather than by name.
        openHitColor = CHUtility.HexColorToColor(colorSettings.strikerHitFlameOpen.CurrentValue, 1);
        StrikerHitFlameKick = CHUtility.HexColorToColor(colorSettings.strikerHitFlameKick.CurrentValue, 1);
        strikerFlame = CHUtility.HexColorToColor(colorSettings.strikerHitFlame.CurrentValue, 1);
        strikerFlameSP = CHUtility.HexColorToColor(colorSettings.strikerHitFlameSpActive.CurrentValue, 1);
        StrikerHitParticle = CHUtility.HexColorToColor(colorSettings.strikerHitParticle.CurrentValue, 1);
        StrikerHitParticleSpActive = CHUtility.HexColorToColor(colorSettings.strikerHitParticleSpActive.CurrentValue, 1);
        StrikerHoldSpark = CHUtility.HexColorToColor(colorSettings.strikerHoldSpark.CurrentValue, 1);
        StrikerHoldSparkSpActive = CHUtility.HexColorToColor(colorSettings.strikerHoldSparkSpActive.CurrentValue, 1);

        // Combo colors and their glow variants, all kept as single fields.
        ComboOne = CHUtility.HexColorToColor(colorSettings.comboOne.CurrentValue, 1);
        ComboTwo = CHUtility.HexColorToColor(colorSettings.comboTwo.CurrentValue, 1);
        ComboThree = CHUtility.HexColorToColor(colorSettings.comboThree.CurrentValue, 1);
        ComboFour = CHUtility.HexColorToColor(colorSettings.comboFour.CurrentValue, 1);
        ComboSpActive = CHUtility.HexColorToColor(colorSettings.comboSpActive.CurrentValue, 1);
        ComboTwoGlow = CHUtility.HexColorToColor(colorSettings.comboTwoGlow.CurrentValue, 1);
        ComboThreeGlow = CHUtility.HexColorToColor(colorSettings.comboThreeGlow.CurrentValue, 1);
        ComboFourGlow = CHUtility.HexColorToColor(colorSettings.comboFourGlow.CurrentValue, 1);
        ComboSpActiveGlow = CHUtility.HexColorToColor(colorSettings.comboSpActiveGlow.CurrentValue, 1);

        // Must stay last. The arrays copy the fields by value, so filling them before the
        // conversions above would leave them with the previous values, or with default(Color) on a
        // fresh palette.
        FillColorArrays();
    }

    /// <summary>
    /// Builds a new palette and initializes it from the profile loaded by name through
    /// ColorSettings.Load. Each call returns a separate palette with its own arrays. If
    /// cUtilityClass.useColorProfile is set, the call also overwrites the shared fret strings held
    /// on cUtilityClass.
    /// </summary>
    public static ColorPalette FromProfile(string name)
    {
        ColorPalette palette = new ColorPalette();
        // The loaded settings go straight into InitializeColorSettings, so the returned palette
        // already has its fields converted and its arrays filled.
        palette.InitializeColorSettings(ColorSettings.Load(name));
        return palette;
    }
}
