using StrikeCore;
using UnityEngine;

public class ColorPalette
{
    public Color SixFretGuitarNoteBlackLeft;
    public Color SixFretGuitarNoteBlackMiddle;
    public Color SixFretGuitarNoteBlackRight;
    public Color SixFretGuitarNoteWhiteLeft;
    public Color SixFretGuitarNoteWhiteMiddle;
    public Color SixFretGuitarNoteWhiteRight;
    public Color SixFretGuitarNoteOpen;
    public Color SixFretGuitarNoteSpPhrase;
    public Color SixFretGuitarNoteSpPhraseActive;
    public Color SixFretGuitarNoteSpActive;
    public Color SixFretGuitarNoteHopo;
    public Color SixFretGuitarNoteTapBlackLeft;
    public Color SixFretGuitarNoteTapBlackMiddle;
    public Color SixFretGuitarNoteTapBlackRight;
    public Color SixFretGuitarNoteTapWhiteLeft;
    public Color SixFretGuitarNoteTapWhiteMiddle;
    public Color SixFretGuitarNoteTapWhiteRight;
    public Color SixFretGuitarNoteTapOpen;
    public Color SixFretGuitarSustainLeft;
    public Color SixFretGuitarSustainMiddle;
    public Color SixFretGuitarSustainRight;
    public Color SixFretGuitarSustainOpen;
    public Color SixFretGuitarSustainSpPhrase;
    public Color SixFretGuitarSustainSpPhraseActive;
    public Color SixFretGuitarSustainSpActive;
    public Color SixFretStrikerBaseBlackLeft;
    public Color SixFretStrikerBaseBlackMiddle;
    public Color SixFretStrikerBaseBlackRight;
    public Color SixFretStrikerBaseWhiteLeft;
    public Color SixFretStrikerBaseWhiteMiddle;
    public Color SixFretStrikerBaseWhiteRight;
    public Color guitarNoteGreen;
    public Color guitarNoteRed;
    public Color guitarNoteYellow;
    public Color guitarNoteBlue;
    public Color guitarNoteOrange;
    public Color guitarNoteOpen;
    public Color GuitarNoteSpPhraseActive;
    public Color GuitarNoteSpPhrase;
    public Color GuitarNoteSpActive;
    public Color GuitarNoteAnimGreen;
    public Color GuitarNoteAnimRed;
    public Color GuitarNoteAnimYellow;
    public Color GuitarNoteAnimBlue;
    public Color GuitarNoteAnimOrange;
    public Color GuitarNoteAnimOpen;
    public Color GuitarNoteAnimSpPhraseActive;
    public Color GuitarNoteAnimSpPhrase;
    public Color GuitarNoteAnimSpActive;
    public Color GuitarSustainGreen;
    public Color GuitarSustainRed;
    public Color GuitarSustainYellow;
    public Color GuitarSustainBlue;
    public Color GuitarSustainOrange;
    public Color GuitarSustainOpen;
    public Color GuitarSustainSpPhraseActive;
    public Color GuitarSustainSpPhrase;
    public Color GuitarSustainSpActive;
    public Color GuitarStrikerCoverGreen;
    public Color GuitarStrikerCoverRed;
    public Color GuitarStrikerCoverYellow;
    public Color GuitarStrikerCoverBlue;
    public Color GuitarStrikerCoverOrange;
    public Color GuitarStrikerHeadCoverGreen;
    public Color GuitarStrikerHeadCoverRed;
    public Color GuitarStrikerHeadCoverYellow;
    public Color GuitarStrikerHeadCoverBlue;
    public Color GuitarStrikerHeadCoverOrange;
    public Color GuitarStrikerHeadLightGreen;
    public Color GuitarStrikerHeadLightRed;
    public Color GuitarStrikerHeadLightYellow;
    public Color GuitarStrikerHeadLightBlue;
    public Color GuitarStrikerHeadLightOrange;
    public Color GuitarStrikerHeadLightOpen;
    public Color GuitarStrikerBaseGreen;
    public Color GuitarStrikerBaseRed;
    public Color GuitarStrikerBaseYellow;
    public Color GuitarStrikerBaseBlue;
    public Color GuitarStrikerBaseOrange;
    public Color DrumNoteTomRed;
    public Color DrumNoteTomYellow;
    public Color DrumNoteTomBlue;
    public Color DrumNoteTomGreen;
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
    public Color DrumNoteKick;
    public Color DrumNoteKickSpPhrase;
    public Color DrumNoteKickSpPhraseActive;
    public Color DrumNoteKickSpActive;
    public Color DrumNoteAnimKick;
    public Color DrumNoteAnimKickSpPhraseActive;
    public Color DrumNoteAnimKickSpPhrase;
    public Color DrumNoteAnimKickSpActive;
    public Color DrumsNoteKickOverlaySpPhrase;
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
    public Color DrumStrikerHeadLightKick;
    public Color DrumStrikerBaseRed;
    public Color DrumStrikerBaseYellow;
    public Color DrumStrikerBaseBlue;
    public Color DrumStrikerBaseGreen;
    public Color GeneralSp;
    public Color GeneralSpActive;
    public Color SpActivationAnimationFlash;
    public Color SpActivationAnimation;
    public Color SpBarColor;
    public Color SpBarElec;
    public Color SpBarArrow;
    public Color openHitColor;
    public Color StrikerHitFlameKick;
    public Color strikerFlame;
    public Color strikerFlameSP;
    public Color StrikerHitParticle;
    public Color StrikerHitParticleSpActive;
    public Color StrikerHoldSpark;
    public Color StrikerHoldSparkSpActive;
    public Color ComboOne;
    public Color ComboTwo;
    public Color ComboThree;
    public Color ComboFour;
    public Color ComboSpActive;
    public Color ComboTwoGlow;
    public Color ComboThreeGlow;
    public Color ComboFourGlow;
    public Color ComboSpActiveGlow;

    private void FillColorArrays()
    {
        SixFretNoteColors[0] = SixFretGuitarNoteBlackLeft;
        SixFretNoteColors[1] = SixFretGuitarNoteBlackMiddle;
        SixFretNoteColors[2] = SixFretGuitarNoteBlackRight;
        SixFretNoteColors[3] = SixFretGuitarNoteWhiteLeft;
        SixFretNoteColors[4] = SixFretGuitarNoteWhiteMiddle;
        SixFretNoteColors[5] = SixFretGuitarNoteWhiteRight;
        SixFretNoteColors[6] = SixFretGuitarNoteOpen;

        SixFretTapNoteColors[0] = SixFretGuitarNoteTapBlackLeft;
        SixFretTapNoteColors[1] = SixFretGuitarNoteTapBlackMiddle;
        SixFretTapNoteColors[2] = SixFretGuitarNoteTapBlackRight;
        SixFretTapNoteColors[3] = SixFretGuitarNoteTapWhiteLeft;
        SixFretTapNoteColors[4] = SixFretGuitarNoteTapWhiteMiddle;
        SixFretTapNoteColors[5] = SixFretGuitarNoteTapWhiteRight;
        SixFretTapNoteColors[6] = SixFretGuitarNoteTapOpen;

        SixFretSustainColors[0] = SixFretGuitarSustainLeft;
        SixFretSustainColors[1] = SixFretGuitarSustainMiddle;
        SixFretSustainColors[2] = SixFretGuitarSustainRight;
        SixFretSustainColors[3] = SixFretGuitarSustainOpen;

        SixFretStrikerBaseColors[0] = SixFretStrikerBaseBlackLeft;
        SixFretStrikerBaseColors[1] = SixFretStrikerBaseBlackMiddle;
        SixFretStrikerBaseColors[2] = SixFretStrikerBaseBlackRight;
        SixFretStrikerBaseColors[3] = SixFretStrikerBaseWhiteLeft;
        SixFretStrikerBaseColors[4] = SixFretStrikerBaseWhiteMiddle;
        SixFretStrikerBaseColors[5] = SixFretStrikerBaseWhiteRight;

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



        fretColors[0] = GuitarStrikerCoverGreen;
        fretColors[1] = GuitarStrikerCoverRed;
        fretColors[2] = GuitarStrikerCoverYellow;
        fretColors[3] = GuitarStrikerCoverBlue;
        fretColors[4] = GuitarStrikerCoverOrange;
        fretColors[5] = Color.white;

        GuitarStrikerHeadCoverColors[0] = GuitarStrikerHeadCoverGreen;
        GuitarStrikerHeadCoverColors[1] = GuitarStrikerHeadCoverRed;
        GuitarStrikerHeadCoverColors[2] = GuitarStrikerHeadCoverYellow;
        GuitarStrikerHeadCoverColors[3] = GuitarStrikerHeadCoverBlue;
        GuitarStrikerHeadCoverColors[4] = GuitarStrikerHeadCoverOrange;
        GuitarStrikerHeadCoverColors[5] = Color.white;

        GuitarStrikerHeadLightColors[0] = GuitarStrikerHeadLightGreen;
        GuitarStrikerHeadLightColors[1] = GuitarStrikerHeadLightRed;
        GuitarStrikerHeadLightColors[2] = GuitarStrikerHeadLightYellow;
        GuitarStrikerHeadLightColors[3] = GuitarStrikerHeadLightBlue;
        GuitarStrikerHeadLightColors[4] = GuitarStrikerHeadLightOrange;
        GuitarStrikerHeadLightColors[5] = GuitarStrikerHeadLightOpen;

        GuitarStrikerBaseColors[0] = GuitarStrikerBaseGreen;
        GuitarStrikerBaseColors[1] = GuitarStrikerBaseRed;
        GuitarStrikerBaseColors[2] = GuitarStrikerBaseYellow;
        GuitarStrikerBaseColors[3] = GuitarStrikerBaseBlue;
        GuitarStrikerBaseColors[4] = GuitarStrikerBaseOrange;
        GuitarStrikerBaseColors[5] = Color.white;

        DrumTomColors[0] = DrumNoteTomRed;
        DrumTomColors[1] = DrumNoteTomYellow;
        DrumTomColors[2] = DrumNoteTomBlue;
        DrumTomColors[3] = DrumNoteTomGreen;

        DrumCymColors[0] = DrumNoteCymRed;
        DrumCymColors[1] = DrumNoteCymYellow;
        DrumCymColors[2] = DrumNoteCymBlue;
        DrumCymColors[3] = DrumNoteCymGreen;

        DrumAnimTomColors[0] = DrumNoteAnimTomRed;
        DrumAnimTomColors[1] = DrumNoteAnimTomYellow;
        DrumAnimTomColors[2] = DrumNoteAnimTomBlue;
        DrumAnimTomColors[3] = DrumNoteAnimTomGreen;

        DrumAnimCymColors[0] = DrumNoteAnimCymRed;
        DrumAnimCymColors[1] = DrumNoteAnimCymYellow;
        DrumAnimCymColors[2] = DrumNoteAnimCymBlue;
        DrumAnimCymColors[3] = DrumNoteAnimCymGreen;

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

    public Color[] SixFretNoteColors = new Color[7];
    public Color[] SixFretTapNoteColors = new Color[7];
    public Color[] SixFretSustainColors = new Color[4];
    public Color[] SixFretStrikerBaseColors = new Color[6];
    public Color[] GuitarNoteColors = new Color[6];
    public Color[] GuitarNoteAnimColors = new Color[6];
    public Color[] GuitarSustainColors = new Color[6];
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

    public void InitializeColorSettings(ColorSettings colorSettings)
    {
        SixFretGuitarNoteBlackLeft = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteBlackLeft.CurrentValue, 1);
        SixFretGuitarNoteBlackMiddle = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteBlackMiddle.CurrentValue, 1);
        SixFretGuitarNoteBlackRight = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteBlackRight.CurrentValue, 1);
        SixFretGuitarNoteWhiteLeft = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteWhiteLeft.CurrentValue, 1);
        SixFretGuitarNoteWhiteMiddle = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteWhiteMiddle.CurrentValue, 1);
        SixFretGuitarNoteWhiteRight = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteWhiteRight.CurrentValue, 1);
        SixFretGuitarNoteOpen = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteOpen.CurrentValue, 1);
        SixFretGuitarNoteSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteSpPhrase.CurrentValue, 1);
        SixFretGuitarNoteSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteSpPhraseActive.CurrentValue, 1);
        SixFretGuitarNoteSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteSpActive.CurrentValue, 1);
        SixFretGuitarNoteHopo = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteHOPO.CurrentValue, 1);
        SixFretGuitarNoteTapBlackLeft = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteTapBlackLeft.CurrentValue, 1);
        SixFretGuitarNoteTapBlackMiddle = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteTapBlackMiddle.CurrentValue, 1);
        SixFretGuitarNoteTapBlackRight = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteTapBlackRight.CurrentValue, 1);
        SixFretGuitarNoteTapWhiteLeft = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteTapWhiteLeft.CurrentValue, 1);
        SixFretGuitarNoteTapWhiteMiddle = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteTapWhiteMiddle.CurrentValue, 1);
        SixFretGuitarNoteTapWhiteRight = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteTapWhiteRight.CurrentValue, 1);
        SixFretGuitarNoteTapOpen = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarNoteTapOpen.CurrentValue, 1);
        SixFretGuitarSustainLeft = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarSustainLeft.CurrentValue, 1);
        SixFretGuitarSustainMiddle = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarSustainMiddle.CurrentValue, 1);
        SixFretGuitarSustainRight = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarSustainRight.CurrentValue, 1);
        SixFretGuitarSustainOpen = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarSustainOpen.CurrentValue, 1);
        SixFretGuitarSustainSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarSustainSpPhrase.CurrentValue, 1);
        SixFretGuitarSustainSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarSustainSpPhraseActive.CurrentValue, 1);
        SixFretGuitarSustainSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarSustainSpActive.CurrentValue, 1);
        SixFretStrikerBaseBlackLeft = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseBlackLeft.CurrentValue, 1);
        SixFretStrikerBaseBlackMiddle = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseBlackMiddle.CurrentValue, 1);
        SixFretStrikerBaseBlackRight = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseBlackRight.CurrentValue, 1);
        SixFretStrikerBaseWhiteLeft = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseWhiteLeft.CurrentValue, 1);
        SixFretStrikerBaseWhiteMiddle = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseWhiteMiddle.CurrentValue, 1);
        SixFretStrikerBaseWhiteRight = __FIXME_clon_util.HexColorToColor(colorSettings.sixFretGuitarStrikerBaseWhiteRight.CurrentValue, 1);
        guitarNoteGreen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteGreen.CurrentValue, 1);
        guitarNoteRed = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteRed.CurrentValue, 1);
        guitarNoteYellow = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteYellow.CurrentValue, 1);
        guitarNoteBlue = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteBlue.CurrentValue, 1);
        guitarNoteOrange = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteOrange.CurrentValue, 1);
        guitarNoteOpen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteOpen.CurrentValue, 1);

        if (cUtilityClass.useColorProfile)
        {
            cUtilityClass.greenFretColor = HexColor.ToHexString(colorSettings.guitarNoteGreen.CurrentValue, true);
            cUtilityClass.redFretColor = HexColor.ToHexString(colorSettings.guitarNoteRed.CurrentValue, true);
            cUtilityClass.yellowFretColor = HexColor.ToHexString(colorSettings.guitarNoteYellow.CurrentValue, true);
            cUtilityClass.blueFretColor = HexColor.ToHexString(colorSettings.guitarNoteBlue.CurrentValue, true);
            cUtilityClass.orangeFretColor = HexColor.ToHexString(colorSettings.guitarNoteOrange.CurrentValue, true);
            cUtilityClass.strumColor = HexColor.ToHexString(colorSettings.guitarNoteOpen.CurrentValue, true);

            Debug.Log(HexColor.ToHexString(colorSettings.guitarNoteGreen.CurrentValue, true));
        }
        
        GuitarNoteSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteSpPhrase.CurrentValue, 1);
        GuitarNoteSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteSpPhraseActive.CurrentValue, 1);
        GuitarNoteSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteSpActive.CurrentValue, 1);
        GuitarNoteAnimGreen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimGreen.CurrentValue, 1);
        GuitarNoteAnimRed = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimRed.CurrentValue, 1);
        GuitarNoteAnimYellow = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimYellow.CurrentValue, 1);
        GuitarNoteAnimBlue = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimBlue.CurrentValue, 1);
        GuitarNoteAnimOrange = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimOrange.CurrentValue, 1);
        GuitarNoteAnimOpen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimOpen.CurrentValue, 1);
        GuitarNoteAnimSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimSpPhrase.CurrentValue, 1);
        GuitarNoteAnimSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimSpPhraseActive.CurrentValue, 1);
        GuitarNoteAnimSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.guitarNoteAnimSpActive.CurrentValue, 1);
        GuitarSustainGreen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainGreen.CurrentValue, 1);
        GuitarSustainRed = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainRed.CurrentValue, 1);
        GuitarSustainYellow = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainYellow.CurrentValue, 1);
        GuitarSustainBlue = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainBlue.CurrentValue, 1);
        GuitarSustainOrange = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainOrange.CurrentValue, 1);
        GuitarSustainOpen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainOpen.CurrentValue, 1);
        GuitarSustainSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainSpPhrase.CurrentValue, 1);
        GuitarSustainSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainSpPhraseActive.CurrentValue, 1);
        GuitarSustainSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.guitarSustainSpActive.CurrentValue, 1);
        GuitarStrikerCoverGreen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerCoverGreen.CurrentValue, 1);
        GuitarStrikerCoverRed = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerCoverRed.CurrentValue, 1);
        GuitarStrikerCoverYellow = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerCoverYellow.CurrentValue, 1);
        GuitarStrikerCoverBlue = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerCoverBlue.CurrentValue, 1);
        GuitarStrikerCoverOrange = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerCoverOrange.CurrentValue, 1);
        GuitarStrikerHeadCoverGreen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadCoverGreen.CurrentValue, 1);
        GuitarStrikerHeadCoverRed = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadCoverRed.CurrentValue, 1);
        GuitarStrikerHeadCoverYellow = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadCoverYellow.CurrentValue, 1);
        GuitarStrikerHeadCoverBlue = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadCoverBlue.CurrentValue, 1);
        GuitarStrikerHeadCoverOrange = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadCoverOrange.CurrentValue, 1);

        GuitarStrikerHeadLightGreen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadLightGreen.CurrentValue, 1);
        GuitarStrikerHeadLightRed = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadLightRed.CurrentValue, 1);
        GuitarStrikerHeadLightYellow = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadLightYellow.CurrentValue, 1);
        GuitarStrikerHeadLightBlue = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadLightBlue.CurrentValue, 1);
        GuitarStrikerHeadLightOrange = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadLightOrange.CurrentValue, 1);
        GuitarStrikerHeadLightOpen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerHeadLightOpen.CurrentValue, 1);
        GuitarStrikerBaseGreen = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerBaseGreen.CurrentValue, 1);
        GuitarStrikerBaseRed = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerBaseRed.CurrentValue, 1);
        GuitarStrikerBaseYellow = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerBaseYellow.CurrentValue, 1);
        GuitarStrikerBaseBlue = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerBaseBlue.CurrentValue, 1);
        GuitarStrikerBaseOrange = __FIXME_clon_util.HexColorToColor(colorSettings.guitarStrikerBaseOrange.CurrentValue, 1);

        DrumNoteTomRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteTomRed.CurrentValue, 1);
        DrumNoteTomYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteTomYellow.CurrentValue, 1);
        DrumNoteTomBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteTomBlue.CurrentValue, 1);
        DrumNoteTomGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteTomGreen.CurrentValue, 1);
        DrumNoteTomSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteTomSpPhrase.CurrentValue, 1);
        DrumNoteTomSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteTomSpPhraseActive.CurrentValue, 1);
        DrumNoteTomSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteTomSpActive.CurrentValue, 1);
        DrumNoteCymRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteCymRed.CurrentValue, 1);
        DrumNoteCymYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteCymYellow.CurrentValue, 1);
        DrumNoteCymBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteCymBlue.CurrentValue, 1);
        DrumNoteCymGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteCymGreen.CurrentValue, 1);
        DrumNoteCymSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteCymSpPhrase.CurrentValue, 1);
        DrumNoteCymSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteCymSpPhraseActive.CurrentValue, 1);
        DrumNoteCymSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteCymSpActive.CurrentValue, 1);
        DrumNoteKick = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteKick.CurrentValue, 1);
        DrumNoteKickSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteKickSpPhrase.CurrentValue, 1);
        DrumNoteKickSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteKickSpPhraseActive.CurrentValue, 1);
        DrumNoteKickSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteKickSpActive.CurrentValue, 1);
        DrumNoteAnimKick = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimKick.CurrentValue, 1);
        DrumNoteAnimKickSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimKickSpPhrase.CurrentValue, 1);
        DrumNoteAnimKickSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimKickSpPhraseActive.CurrentValue, 1);
        DrumsNoteKickOverlaySpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.drumsNoteKickOverlaySpPhrase.CurrentValue, 1);
        DrumNoteAnimKickSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimKickSpActive.CurrentValue, 1);
        DrumNoteAnimTomRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimTomRed.CurrentValue, 1);
        DrumNoteAnimTomYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimTomYellow.CurrentValue, 1);
        DrumNoteAnimTomBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimTomBlue.CurrentValue, 1);
        DrumNoteAnimTomGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimTomGreen.CurrentValue, 1);
        DrumNoteAnimTomSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimTomSpPhrase.CurrentValue, 1);
        DrumNoteAnimTomSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimTomSpPhraseActive.CurrentValue, 1);
        DrumNoteAnimTomSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimTomSpActive.CurrentValue, 1);
        DrumNoteAnimCymRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimCymRed.CurrentValue, 1);
        DrumNoteAnimCymYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimCymYellow.CurrentValue, 1);
        DrumNoteAnimCymBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimCymBlue.CurrentValue, 1);
        DrumNoteAnimCymGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimCymGreen.CurrentValue, 1);
        DrumNoteAnimCymSpPhrase = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimCymSpPhrase.CurrentValue, 1);
        DrumNoteAnimCymSpPhraseActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimCymSpPhraseActive.CurrentValue, 1);
        DrumNoteAnimCymSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.drumNoteAnimCymSpActive.CurrentValue, 1);

        DrumStrikerCoverRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerCoverRed.CurrentValue, 1);
        DrumStrikerCoverYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerCoverYellow.CurrentValue, 1);
        DrumStrikerCoverBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerCoverBlue.CurrentValue, 1);
        DrumStrikerCoverGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerCoverGreen.CurrentValue, 1);

        DrumStrikerHeadCoverRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadCoverRed.CurrentValue, 1);
        DrumStrikerHeadCoverYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadCoverYellow.CurrentValue, 1);
        DrumStrikerHeadCoverBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadCoverBlue.CurrentValue, 1);
        DrumStrikerHeadCoverGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadCoverGreen.CurrentValue, 1);

        DrumStrikerHeadLightRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadLightRed.CurrentValue, 1);
        DrumStrikerHeadLightYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadLightYellow.CurrentValue, 1);
        DrumStrikerHeadLightBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadLightBlue.CurrentValue, 1);
        DrumStrikerHeadLightGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadLightGreen.CurrentValue, 1);
        DrumStrikerHeadLightKick = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerHeadLightKick.CurrentValue, 1);

        DrumStrikerBaseRed = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerBaseRed.CurrentValue, 1);
        DrumStrikerBaseYellow = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerBaseYellow.CurrentValue, 1);
        DrumStrikerBaseBlue = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerBaseBlue.CurrentValue, 1);
        DrumStrikerBaseGreen = __FIXME_clon_util.HexColorToColor(colorSettings.drumStrikerBaseGreen.CurrentValue, 1);


        GeneralSp = __FIXME_clon_util.HexColorToColor(colorSettings.generalSp.CurrentValue, 1);
        GeneralSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.generalSpActive.CurrentValue, 1);
        SpActivationAnimationFlash = __FIXME_clon_util.HexColorToColor(colorSettings.spActivationAnimationFlash.CurrentValue, 1);
        SpActivationAnimation = __FIXME_clon_util.HexColorToColor(colorSettings.spActivationAnimation.CurrentValue, 1);
        SpBarColor = __FIXME_clon_util.HexColorToColor(colorSettings.spBarColor.CurrentValue, 1);
        SpBarElec = __FIXME_clon_util.HexColorToColor(colorSettings.spBarElec.CurrentValue, 1);
        SpBarArrow = __FIXME_clon_util.HexColorToColor(colorSettings.spBarArrow.CurrentValue, 1);


        openHitColor = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHitFlameOpen.CurrentValue, 1);
        StrikerHitFlameKick = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHitFlameKick.CurrentValue, 1);
        strikerFlame = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHitFlame.CurrentValue, 1);
        strikerFlameSP = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHitFlameSpActive.CurrentValue, 1);
        StrikerHitParticle = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHitParticle.CurrentValue, 1);
        StrikerHitParticleSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHitParticleSpActive.CurrentValue, 1);
        StrikerHoldSpark = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHoldSpark.CurrentValue, 1);
        StrikerHoldSparkSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.strikerHoldSparkSpActive.CurrentValue, 1);

        ComboOne = __FIXME_clon_util.HexColorToColor(colorSettings.comboOne.CurrentValue, 1);
        ComboTwo = __FIXME_clon_util.HexColorToColor(colorSettings.comboTwo.CurrentValue, 1);
        ComboThree = __FIXME_clon_util.HexColorToColor(colorSettings.comboThree.CurrentValue, 1);
        ComboFour = __FIXME_clon_util.HexColorToColor(colorSettings.comboFour.CurrentValue, 1);
        ComboSpActive = __FIXME_clon_util.HexColorToColor(colorSettings.comboSpActive.CurrentValue, 1);
        ComboTwoGlow = __FIXME_clon_util.HexColorToColor(colorSettings.comboTwoGlow.CurrentValue, 1);
        ComboThreeGlow = __FIXME_clon_util.HexColorToColor(colorSettings.comboThreeGlow.CurrentValue, 1);
        ComboFourGlow = __FIXME_clon_util.HexColorToColor(colorSettings.comboFourGlow.CurrentValue, 1);
        ComboSpActiveGlow = __FIXME_clon_util.HexColorToColor(colorSettings.comboSpActiveGlow.CurrentValue, 1);

        FillColorArrays();
    }

    public Color mainMenuDefaultColor => GuitarSustainSpActive;
    public Color starPowerUsedColor => GuitarSustainSpPhraseActive;
    public Color starPowerAvailable => GuitarSustainSpPhrase;
    public Color bigSustain => GuitarSustainOpen;
    public Color[] noteColorsByIndex => GuitarSustainColors;
    public Color shiftChordNote => SixFretGuitarSustainSpActive;
    public Color[] noteColors => SixFretSustainColors;
    public Color green => SixFretGuitarNoteBlackLeft;
    public Color red => SixFretGuitarNoteBlackMiddle;
    public Color yellow => SixFretGuitarNoteBlackRight;
    public Color blue => SixFretGuitarNoteWhiteLeft;
    public Color orange => SixFretGuitarNoteWhiteMiddle;
    public Color purple => SixFretGuitarNoteWhiteRight;
    public Color kickColor => DrumNoteKick;
    public Color redColor => DrumNoteTomRed;
    public Color yellowColor => DrumNoteTomYellow;
    public Color blueColor => DrumNoteTomBlue;
    public Color greenColor => DrumNoteTomGreen;
    public Color redCymbalColor => DrumNoteCymRed;
    public Color yellowCymbalColor => DrumNoteCymYellow;
    public Color blueCymbalColor => DrumNoteCymBlue;
    public Color greenCymbalColor => DrumNoteCymGreen;
    public Color greenfrets => StrikerHoldSpark;
    public Color greenfretsSP => StrikerHoldSparkSpActive;
    public Color greenmenusmoke => StrikerHitParticle;
    public Color greenparticlesBlue => StrikerHitParticleSpActive;
    public Color greenparticlesYellow => StrikerHitParticle;
    public Color drumBase => StrikerHitFlameKick;
    public Color sustainFlame => StrikerHoldSpark;
    public Color drumNote => StrikerHitParticle;
    public Color drumAccentNote => StrikerHitParticleSpActive;

    public static ColorPalette FromProfile(string name)
    {
        ColorPalette palette = new ColorPalette();
        palette.InitializeColorSettings(ColorSettings.Load(name));
        return palette;
    }
}
