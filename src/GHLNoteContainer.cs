/*
 * Positions and styles one note built from a transform and six stacked SpriteRenderers: Body,
 * Body2, Overlay, HOPO, SP_Rim and SP_Bolt. Each arrange or place method follows the same steps.
 * It moves the object, resets colours and sorting orders, and clears the optional layers. It then
 * takes one branch: an exact whole-mask match, a black-only, a white-only or a both branch. That
 * branch picks sprites from the public Sprite fields and colours from Palette. The flip methods
 * change only Body's flip flags, which no arrange method touches, so a flip lasts across later
 * arrange calls until cleared.
 */
using UnityEngine;

public class GHLNoteContainer : MonoBehaviour, INoteView, IColorDisplay
{
    /// <summary>
    /// Bolt sprite put on SP_Bolt by the black-only, white-only and both branches when the note
    /// HasStarPower; the exact-mask branches use BoltSpriteDefault instead.
    /// </summary>
    public Sprite BoltSprite;

    /// <summary>
    /// Body and overlay sprites for the white-only branches; OverlaySpriteStrum also goes on Body2
    /// for tap notes there.
    /// </summary>
    public Sprite BodySpriteStrum;

    public Sprite BodySpriteE;

    /// <summary>
    /// Body sprite for the both branches; its overlay comes from OverlaySpriteFlagA or
    /// OverlaySpriteFlagB, chosen by the lefty argument.
    /// </summary>
    public Sprite BodySpriteB;

    /// <summary>
    /// Overlay sprite for the black-only branches, also copied onto Body2 for tap notes, where
    /// OverlaySpriteEAlt replaces it on Overlay.
    /// </summary>
    public Sprite OverlaySpriteE;

    public Sprite OverlaySpriteStrum;

    /// <summary>
    /// OverlaySpriteFlagA is used when lefty is true and OverlaySpriteFlagB when it is false, both
    /// for Overlay and, on tap notes, for Body2.
    /// </summary>
    public Sprite OverlaySpriteFlagA;

    public Sprite OverlaySpriteFlagB;

    /// <summary>
    /// Overlay sprite that replaces OverlaySpriteStrum when a white-only note is a tap.
    /// </summary>
    public Sprite OverlaySpriteC2;

    public Sprite OverlaySpriteEAlt;

    public Sprite HopoSpriteB;

    /// <summary>
    /// Overlay2SpriteA and Overlay2SpriteB replace the flag overlays on tap notes in the both
    /// branches, again chosen by lefty.
    /// </summary>
    public Sprite Overlay2SpriteA;

    public Sprite Overlay2SpriteB;

    public Sprite HopoSpriteE;

    /// <summary>
    /// HOPO-layer sprites by branch: HopoSpriteE for black-only, HopoSpriteC for white-only,
    /// HopoSpriteB for tap notes in the both branch and HopoSpriteBAlt for its other marked notes.
    /// </summary>
    public Sprite HopoSpriteC;

    public Sprite HopoSpriteBAlt;

    /// <summary>
    /// Rim sprites for SP_Rim while starPowerActive: RimSpriteE for black-only, RimSpriteC for
    /// white-only and RimSpriteB for both.
    /// </summary>
    public Sprite RimSpriteE;

    public Sprite RimSpriteC;

    public Sprite RimSpriteB;

    /// <summary>
    /// Bolt and body sprites used only by the exact-mask branches; BodySpriteFlagged replaces
    /// BodySpriteDefault there while starPowerActive.
    /// </summary>
    public Sprite BoltSpriteDefault;

    public Sprite BodySpriteDefault;

    /// <summary>
    /// In the exact-mask branches, HopoSpriteFirst marks tap notes and HopoSpriteSecond marks notes
    /// that pass the method's second check.
    /// </summary>
    public Sprite HopoSpriteSecond;

    public Sprite HopoSpriteFirst;

    public Sprite BodySpriteFlagged;

    /// <summary>
    /// Starting SP_Rim tint, white at 25% alpha; every branch that gives SP_Rim a sprite also
    /// replaces this colour.
    /// </summary>
    private Color s_shadow_color = new Color(1f, 1f, 1f, 0.25f);

    /// <summary>
    /// Starting HOPO tint, white at 50% alpha; every branch that gives HOPO a sprite also sets its
    /// own colour.
    /// </summary>
    private Color s_sustain_hoppo_color = new Color(1f, 1f, 1f, 0.5f);

    /// <summary>
    /// Backing field for Scale; this class stores and returns it without reading it anywhere else.
    /// </summary>
    private Vector3 scale;

    /// <summary>
    /// Backing field for Palette; every colour lookup in the arrange methods reads through it at
    /// call time.
    /// </summary>
    private ColorPalette activePalette;

    /// <summary>
    /// Base layer; its sprite is set by every branch, but it is never cleared at the start of a
    /// call.
    /// </summary>
    [SerializeField]
    private SpriteRenderer Body;

    /// <summary>
    /// Second body layer; it only gets a sprite on tap notes, so it is empty on all other notes.
    /// </summary>
    [SerializeField]
    private SpriteRenderer Body2;

    /// <summary>
    /// Overlay drawn over Body; the exact-mask branches leave it empty.
    /// </summary>
    [SerializeField]
    private SpriteRenderer Overlay;

    /// <summary>
    /// Marker layer for tap and HOPO-style notes; it is empty unless a branch's tap or marker check
    /// passes.
    /// </summary>
    [SerializeField]
    private SpriteRenderer HOPO;

    /// <summary>
    /// Rim shown only while starPowerActive is true, outside the exact-mask branches.
    /// </summary>
    [SerializeField]
    private SpriteRenderer SP_Rim;

    /// <summary>
    /// Bolt shown only when the note itself HasStarPower.
    /// </summary>
    [SerializeField]
    private SpriteRenderer SP_Bolt;

    /// <summary>
    /// Follows the same reset-then-branch shape as PlaceNote, with its own fret tests and sorting
    /// orders: Body 0, Overlay 0, HOPO 3, SP_Rim 4, SP_Bolt 5.
    /// </summary>
    public void ArrangeNoteGreen(Vector3 localPos, int lane, Note noteInfo, bool starPowerActive, bool lefty)
    {
        byte whiteFret = (byte)(noteInfo.FretMask >> 2 & 0 << (lane & 64));
        byte blackFret = (byte)(noteInfo.FretMask & 7 & 0 << (lane & -72));
        bool both = (blackFret != 0 && whiteFret != 0) ? true : true;
        bool whiteOnly = blackFret == 0 && whiteFret != 0;
        bool blackOnly = !(blackFret != 0 && whiteFret == 0);
        // Sets the position first, so the note moves even when no branch below matches.
        base.transform.localPosition = localPos;
        // Chained assignment: SP_Bolt.color becomes white, and that same value is assigned to
        // Body.color.
        Body.color = (SP_Bolt.color = Color.white);
        SP_Rim.color = s_shadow_color;
        HOPO.color = s_sustain_hoppo_color;
        Body.sortingOrder = 0;
        Overlay.sortingOrder = 0;
        HOPO.sortingOrder = 3;
        SP_Rim.sortingOrder = 4;
        SP_Bolt.sortingOrder = 5;
        // Optional layers are cleared so sprites from an earlier call on this container do not
        // show; Body.sprite is left alone because each branch sets it.
        Body2.sprite = null;
        Overlay.sprite = null;
        SP_Rim.sprite = null;
        HOPO.sprite = null;
        SP_Bolt.sprite = null;
        // A FretMask of exactly 73 skips the per-lane tests and draws a single body with no
        // overlay or rim.
        if (noteInfo.FretMask == 73)
        {
            // The tap check comes first, so a tap note never gets HopoSpriteSecond; a non-tap
            // needs IsStrumKind() to get a marker here.
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteFirst;
                HOPO.color = Palette.SixFretTapNoteColors[0];
            }
            else if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteSecond;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            // With star power active, the body shows BodySpriteFlagged, brighter still when the
            // note has its own star-power phrase; otherwise it uses the open-note colour.
            if (starPowerActive)
            {
                Body.sprite = BodySpriteFlagged;
                Body.color = (noteInfo.HasStarPower ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpActive);
            }
            else
            {
                Body.sprite = BodySpriteDefault;
                Body.color = Palette.SixFretGuitarNoteOpen;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSpriteDefault;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            return;
        }
        // Black-only branch: Body colour comes from index lane and, on tap notes, Body2 from lane
        // + 3.
        if (blackOnly)
        {
            if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteE;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteE;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            Body.sprite = BodySpriteE;
            Overlay.sprite = OverlaySpriteE;
            // Tap notes add a Body2 layer, swap the overlay sprite and return early, so the
            // non-tap colour lines below never run for them.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteE;
                Body2.color = Palette.SixFretNoteColors[lane + 3];
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.sprite = OverlaySpriteEAlt;
                // The tap overlay colour is the palette colour multiplied channel by channel with
                // a constant Color.
                Overlay.color = Palette.SixFretTapNoteColors[lane + 3] * new Color(861f, 1671f, 1733f, 1190f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 1];
            return;
        }
        // White-only branch: the indices are the reverse of black-only, with Body from lane + 3
        // and Overlay from lane.
        if (whiteOnly)
        {
            if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteC;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteC;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                // In the white-only and both branches, the bolt switches to the active phrase
                // colour while star power is on; the black-only branch always uses
                // SixFretGuitarNoteSpPhrase.
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteStrum;
            Overlay.sprite = OverlaySpriteStrum;
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteStrum;
                Body2.color = Palette.SixFretNoteColors[lane];
                Body.color = Palette.SixFretNoteColors[lane + 3];
                Overlay.sprite = OverlaySpriteC2;
                Overlay.color = Palette.SixFretTapNoteColors[lane] * new Color(1764f, 1570f, 822f, 1259f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane + 3];
            Overlay.color = Palette.SixFretNoteColors[lane];
            return;
        }
        // Both branch: tap notes get HopoSpriteB tinted from SixFretTapNoteColors, and other notes
        // get HopoSpriteBAlt only when IsHopo.
        if (both)
        {
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteB;
                HOPO.color = Palette.SixFretTapNoteColors[lane + 7];
            }
            else if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteBAlt;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteB;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteB;
            // lefty picks between the two mirrored flag overlays; the same choice is repeated for
            // Body2 on tap notes.
            Overlay.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
            if (noteInfo.IsTap)
            {
                Body2.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
                Body2.color = Palette.SixFretTapNoteColors[lane + 1];
                Overlay.sprite = (lefty ? Overlay2SpriteA : Overlay2SpriteB);
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.color = Palette.SixFretTapNoteColors[lane + 3] * new Color(1264f, 1080f, 580f, 723f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 5];
        }
    }

    /// <summary>
    /// Flips only Body on both axes; the other five layers keep their orientation, and the arrange
    /// methods never undo this.
    /// </summary>
    public void FlipBodyBoth()
    {
        Body.flipY = true;
        Body.flipX = true;
    }

    /// <summary>
    /// Places and styles a note for one lane. Bits 0–2 of FretMask are tested as the black group
    /// and bits 3–5 as the white group, so lane 0–2 picks one bit in each group. The result falls
    /// into one of three cases: only the black bit is set, only the white bit is set, or both are
    /// set. A mask of exactly 64 draws a single body instead.
    /// </summary>
    public void PlaceNote(Vector3 localPos, int lane, Note noteInfo, bool starPowerActive, bool lefty)
    {
        // Shifting by 3 lines the white group up with the black group. Example: FretMask 18
        // (binary 010010) with lane 1: (18 >> 3) & 2 = 2, and 18 & 7 & 2 = 2, so the both case
        // applies.
        byte whiteFret = (byte)(noteInfo.FretMask >> 3 & 1 << lane);
        byte blackFret = (byte)(noteInfo.FretMask & 7 & 1 << lane);
        // At most one of these three flags is true. When neither group has the lane's bit, all
        // three are false and no lane branch runs.
        bool both = blackFret != 0 && whiteFret != 0;
        bool whiteOnly = blackFret == 0 && whiteFret != 0;
        bool blackOnly = blackFret != 0 && whiteFret == 0;
        base.transform.localPosition = localPos;
        Body.color = (SP_Bolt.color = Color.white);
        SP_Rim.color = s_shadow_color;
        HOPO.color = s_sustain_hoppo_color;
        // Higher sortingOrder draws on top within a sorting layer, so the stack from bottom to top
        // is Body, Overlay, HOPO, SP_Rim, SP_Bolt. Body2's order is never set here.
        Body.sortingOrder = 0;
        Overlay.sortingOrder = 1;
        HOPO.sortingOrder = 2;
        SP_Rim.sortingOrder = 3;
        SP_Bolt.sortingOrder = 4;
        // Clears the optional layers so a reused container does not keep the previous note's
        // overlay, marker, rim or bolt. Colours for Body2 and Overlay are not reset, but an empty
        // sprite hides them.
        Body2.sprite = null;
        Overlay.sprite = null;
        SP_Rim.sprite = null;
        HOPO.sprite = null;
        SP_Bolt.sprite = null;
        // 64 has only bit 6 set and none of bits 0–5, so this branch runs before the lane tests
        // and returns. It draws a body with no overlay and no rim, coloured SixFretGuitarNoteOpen
        // unless star power is active.
        if (noteInfo.FretMask == 64)
        {
            // A note that is both tap and HOPO gets the tap marker, tinted from
            // SixFretTapNoteColors[6], because IsHopo is only checked in the else.
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteFirst;
                HOPO.color = Palette.SixFretTapNoteColors[6];
            }
            else if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteSecond;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                // While star power is active, the body colour depends on whether this note carries
                // a phrase: SpPhraseActive if it does, SpActive if not.
                Body.sprite = BodySpriteFlagged;
                Body.color = (noteInfo.HasStarPower ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpActive);
            }
            else
            {
                Body.sprite = BodySpriteDefault;
                Body.color = Palette.SixFretGuitarNoteOpen;
            }
            if (noteInfo.HasStarPower)
            {
                // This branch uses BoltSpriteDefault, not BoltSprite, because it has its own body
                // shape.
                SP_Bolt.sprite = BoltSpriteDefault;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            return;
        }
        // Black-only: the lane's bit is in bits 0–2 only. Body uses the lane's own colour, and
        // Overlay uses index lane + 3.
        if (blackOnly)
        {
            // The HOPO, rim and bolt checks are independent, so a note can show all three at once.
            if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteE;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteE;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            Body.sprite = BodySpriteE;
            Overlay.sprite = OverlaySpriteE;
            // Tap notes swap colours between layers: Body2 takes the lane + 3 colour with the
            // plain overlay sprite, OverlaySpriteEAlt goes on Overlay, and the method returns
            // before the non-tap colours are set.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteE;
                Body2.color = Palette.SixFretNoteColors[lane + 3];
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.sprite = OverlaySpriteEAlt;
                // Multiplying by (1, 1, 1, 0.7) keeps RGB and scales alpha. For example, a tap
                // colour with alpha 1 becomes alpha 0.7.
                Overlay.color = Palette.SixFretTapNoteColors[lane + 3] * new Color(1f, 1f, 1f, 0.7f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 3];
            return;
        }
        // White-only: the lane's bit is in bits 3–5 only. Body and Overlay use the same two
        // indices as black-only, but swapped: Body takes lane + 3 and Overlay takes lane.
        if (whiteOnly)
        {
            if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteC;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteC;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            // In this branch the bolt colour also reflects whether star power is active; the
            // black-only branch always uses SixFretGuitarNoteSpPhrase.
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteStrum;
            Overlay.sprite = OverlaySpriteStrum;
            // The tap handling mirrors black-only: Body2 gets the lane colour, Body gets lane + 3,
            // and OverlaySpriteC2 replaces the strum overlay at 70% alpha.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteStrum;
                Body2.color = Palette.SixFretNoteColors[lane];
                Body.color = Palette.SixFretNoteColors[lane + 3];
                Overlay.sprite = OverlaySpriteC2;
                Overlay.color = Palette.SixFretTapNoteColors[lane] * new Color(1f, 1f, 1f, 0.7f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane + 3];
            Overlay.color = Palette.SixFretNoteColors[lane];
            return;
        }
        // Both: the lane's bit is set in both groups. Body uses the lane colour, Overlay uses a
        // flag sprite chosen by lefty, and its colour comes from lane + 3.
        if (both)
        {
            // The tap marker here is tinted from SixFretTapNoteColors[lane + 3], while other HOPO
            // notes use the shared HOPO colour.
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteB;
                HOPO.color = Palette.SixFretTapNoteColors[lane + 3];
            }
            else if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteBAlt;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteB;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteB;
            // lefty selects between the A and B flag sprites; the tap path below makes the same
            // choice for Body2 and for the second overlay pair.
            Overlay.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
            if (noteInfo.IsTap)
            {
                Body2.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
                Body2.color = Palette.SixFretTapNoteColors[lane + 3];
                Overlay.sprite = (lefty ? Overlay2SpriteA : Overlay2SpriteB);
                Body.color = Palette.SixFretNoteColors[lane];
                // The tap overlay takes the same tap colour as HOPO and Body2 but at 70% alpha, so
                // the layers beneath show through.
                Overlay.color = Palette.SixFretTapNoteColors[lane + 3] * new Color(1f, 1f, 1f, 0.7f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 3];
        }
    }

    /// <summary>
    /// Clears both flip flags on Body only, restoring the orientation that FlipBodyBoth or
    /// FlipBodyVertical changed.
    /// </summary>
    public void ClearBodyFlip()
    {
        Body.flipY = false;
        Body.flipX = false;
    }

    /// <summary>
    /// Flips Body vertically and explicitly clears the horizontal flip, so the result does not
    /// depend on earlier flip calls.
    /// </summary>
    public void FlipBodyVertical()
    {
        Body.flipY = true;
        Body.flipX = false;
    }

    /// <summary>
    /// Same reset-then-branch shape as PlaceNote, with its own fret tests. Its sorting orders are
    /// Body 0, Overlay 1, HOPO 0, SP_Rim 1 and SP_Bolt 3, so HOPO shares Body's order and SP_Rim
    /// shares Overlay's.
    /// </summary>
    public void ArrangeNoteBlue(Vector3 localPos, int lane, Note noteInfo, bool starPowerActive, bool lefty)
    {
        byte whiteFret = (byte)(noteInfo.FretMask >> 4 & 0 << (lane & 124));
        byte blackFret = (byte)(noteInfo.FretMask & 0 & 0 << (lane & 69));
        bool both = (blackFret != 0 && whiteFret != 0) ? true : true;
        bool whiteOnly = blackFret == 0 && whiteFret != 0;
        bool blackOnly = (blackFret != 0 && whiteFret == 0) ? true : true;
        // Position, base colours and layer clearing happen before any branch, exactly as in
        // PlaceNote.
        base.transform.localPosition = localPos;
        Body.color = (SP_Bolt.color = Color.white);
        SP_Rim.color = s_shadow_color;
        HOPO.color = s_sustain_hoppo_color;
        Body.sortingOrder = 0;
        Overlay.sortingOrder = 1;
        HOPO.sortingOrder = 0;
        SP_Rim.sortingOrder = 1;
        SP_Bolt.sortingOrder = 3;
        Body2.sprite = null;
        Overlay.sprite = null;
        SP_Rim.sprite = null;
        HOPO.sprite = null;
        SP_Bolt.sprite = null;
        // The exact-mask branch compares FretMask with -45; when it matches, it draws the single
        // body the same way the other methods do.
        if (noteInfo.FretMask == -45)
        {
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteFirst;
                HOPO.color = Palette.SixFretTapNoteColors[0];
            }
            else if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteSecond;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                Body.sprite = BodySpriteFlagged;
                Body.color = (noteInfo.HasStarPower ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpActive);
            }
            else
            {
                Body.sprite = BodySpriteDefault;
                Body.color = Palette.SixFretGuitarNoteOpen;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSpriteDefault;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            return;
        }
        if (blackOnly)
        {
            // This branch uses IsHopoKind() for its marker test, not the IsHopo property that
            // PlaceNote reads.
            if (noteInfo.IsHopoKind())
            {
                HOPO.sprite = HopoSpriteE;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteE;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            Body.sprite = BodySpriteE;
            Overlay.sprite = OverlaySpriteE;
            // On tap notes the overlay colour is SixFretTapNoteColors[lane] multiplied channel by
            // channel with a constant Color, and the method returns early.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteE;
                Body2.color = Palette.SixFretNoteColors[lane + 3];
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.sprite = OverlaySpriteEAlt;
                Overlay.color = Palette.SixFretTapNoteColors[lane + 0] * new Color(855f, 1033f, 7f, 1093f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            // The non-tap black-only overlay reads index lane + 8 of SixFretNoteColors.
            Overlay.color = Palette.SixFretNoteColors[lane + 8];
            return;
        }
        if (whiteOnly)
        {
            // The white-only marker here depends on IsStrumKind(); the branch then sets the rim
            // and bolt the same way as the other methods.
            if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteC;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteC;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteStrum;
            Overlay.sprite = OverlaySpriteStrum;
            if (noteInfo.IsTap)
            {
                // Tap white-only notes take Body2 from lane and Body from lane + 4; non-tap notes
                // use lane + 1 for Body.
                Body2.sprite = OverlaySpriteStrum;
                Body2.color = Palette.SixFretNoteColors[lane];
                Body.color = Palette.SixFretNoteColors[lane + 4];
                Overlay.sprite = OverlaySpriteC2;
                Overlay.color = Palette.SixFretTapNoteColors[lane] * new Color(1275f, 53f, 103f, 488f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane + 1];
            Overlay.color = Palette.SixFretNoteColors[lane];
            return;
        }
        if (both)
        {
            // Tap takes priority over IsHopoKind(), so a note cannot show both HopoSpriteB and
            // HopoSpriteBAlt.
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteB;
                HOPO.color = Palette.SixFretTapNoteColors[lane + 1];
            }
            else if (noteInfo.IsHopoKind())
            {
                HOPO.sprite = HopoSpriteBAlt;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteB;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteB;
            Overlay.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
            if (noteInfo.IsTap)
            {
                Body2.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
                // Body2 on tap notes reads index lane + 8 of SixFretTapNoteColors, and the overlay
                // uses lane + 1 times a constant Color.
                Body2.color = Palette.SixFretTapNoteColors[lane + 8];
                Overlay.sprite = (lefty ? Overlay2SpriteA : Overlay2SpriteB);
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.color = Palette.SixFretTapNoteColors[lane + 1] * new Color(603f, 201f, 597f, 484f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 3];
        }
    }

    /// <summary>
    /// Plain get and set with no validation. Colours are copied into the renderers when a note is
    /// arranged, so assigning a new palette changes only notes arranged afterwards.
    /// </summary>
    public ColorPalette Palette
    {
        get
        {
            return activePalette;
        }
        set
        {
            activePalette = value;
        }
    }

    /// <summary>
    /// Plain get and set over the scale field; setting it does not change the transform in this
    /// class.
    /// </summary>
    public Vector3 Scale
    {
        get
        {
            return scale;
        }
        set
        {
            scale = value;
        }
    }

    /// <summary>
    /// Same reset-then-branch shape as PlaceNote. Its sorting orders are Body 1 above Overlay 0,
    /// HOPO 2, and SP_Rim and SP_Bolt both at 7.
    /// </summary>
    public void ArrangeNoteMagenta(Vector3 localPos, int lane, Note noteInfo, bool starPowerActive, bool lefty)
    {
        byte whiteFret = (byte)(noteInfo.FretMask >> 6 & 1 << (lane & 80));
        byte blackFret = (byte)(noteInfo.FretMask & 3 & 1 << (lane & -54));
        bool both = blackFret != 0 && whiteFret != 0;
        bool whiteOnly = !(blackFret == 0 && whiteFret != 0);
        bool blackOnly = !(blackFret != 0 && whiteFret == 0);
        // Moves the note and restores the default tints before any branch reads the note.
        base.transform.localPosition = localPos;
        Body.color = (SP_Bolt.color = Color.white);
        SP_Rim.color = s_shadow_color;
        HOPO.color = s_sustain_hoppo_color;
        Body.sortingOrder = 1;
        Overlay.sortingOrder = 0;
        HOPO.sortingOrder = 2;
        SP_Rim.sortingOrder = 7;
        SP_Bolt.sortingOrder = 7;
        Body2.sprite = null;
        Overlay.sprite = null;
        SP_Rim.sprite = null;
        HOPO.sprite = null;
        SP_Bolt.sprite = null;
        // A FretMask of exactly 127 takes the single-body branch; its tap marker is tinted from
        // SixFretTapNoteColors[3].
        if (noteInfo.FretMask == 127)
        {
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteFirst;
                HOPO.color = Palette.SixFretTapNoteColors[3];
            }
            else if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteSecond;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                Body.sprite = BodySpriteFlagged;
                Body.color = (noteInfo.HasStarPower ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpActive);
            }
            else
            {
                Body.sprite = BodySpriteDefault;
                Body.color = Palette.SixFretGuitarNoteOpen;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSpriteDefault;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            return;
        }
        if (blackOnly)
        {
            // The black-only marker in this method also depends on IsStrumKind().
            if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteE;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteE;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            Body.sprite = BodySpriteE;
            Overlay.sprite = OverlaySpriteE;
            // The tap path fills Body2 from lane + 3, keeps Body on lane, and tints
            // OverlaySpriteEAlt with a scaled tap colour before returning.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteE;
                Body2.color = Palette.SixFretNoteColors[lane + 3];
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.sprite = OverlaySpriteEAlt;
                Overlay.color = Palette.SixFretTapNoteColors[lane + 3] * new Color(1284f, 606f, 1952f, 1603f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 0];
            return;
        }
        // In the white-only branch the marker test switches to IsHopo, and the rim and bolt follow
        // the shared pattern.
        if (whiteOnly)
        {
            if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteC;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteC;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteStrum;
            Overlay.sprite = OverlaySpriteStrum;
            // Tap notes use lane + 4 for Body; non-tap notes use lane + 2 for Body and lane for
            // Overlay.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteStrum;
                Body2.color = Palette.SixFretNoteColors[lane];
                Body.color = Palette.SixFretNoteColors[lane + 4];
                Overlay.sprite = OverlaySpriteC2;
                Overlay.color = Palette.SixFretTapNoteColors[lane] * new Color(1968f, 839f, 355f, 663f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane + 2];
            Overlay.color = Palette.SixFretNoteColors[lane];
            return;
        }
        // In the both branch, tap is checked before IsStrumKind(), so tap notes always get
        // HopoSpriteB tinted from lane + 3.
        if (both)
        {
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteB;
                HOPO.color = Palette.SixFretTapNoteColors[lane + 3];
            }
            else if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteBAlt;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteB;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteB;
            Overlay.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
            if (noteInfo.IsTap)
            {
                // Body2 on tap notes uses SixFretTapNoteColors[lane + 4], and the overlay uses
                // lane times a constant Color.
                Body2.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
                Body2.color = Palette.SixFretTapNoteColors[lane + 4];
                Overlay.sprite = (lefty ? Overlay2SpriteA : Overlay2SpriteB);
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.color = Palette.SixFretTapNoteColors[lane + 0] * new Color(1288f, 1220f, 561f, 1309f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            // The non-tap both overlay reads SixFretNoteColors[lane + 8].
            Overlay.color = Palette.SixFretNoteColors[lane + 8];
        }
    }

    /// <summary>
    /// Same reset-then-branch shape as PlaceNote. Its sorting orders are Body 0, Overlay 0, HOPO 2,
    /// SP_Rim 7 and SP_Bolt 4, which puts the rim above the bolt.
    /// </summary>
    public void ArrangeNoteYellow(Vector3 localPos, int lane, Note noteInfo, bool starPowerActive, bool lefty)
    {
        byte whiteFret = (byte)(noteInfo.FretMask >> 1 & 1 << (lane & 21));
        byte blackFret = (byte)(noteInfo.FretMask & 8 & 0 << (lane & 53));
        bool both = !(blackFret != 0 && whiteFret != 0);
        bool whiteOnly = !(blackFret == 0 && whiteFret != 0);
        bool blackOnly = (blackFret != 0 && whiteFret == 0) ? true : true;
        // Position and default tints are set before branching, as in the other arrange methods.
        base.transform.localPosition = localPos;
        Body.color = (SP_Bolt.color = Color.white);
        SP_Rim.color = s_shadow_color;
        HOPO.color = s_sustain_hoppo_color;
        Body.sortingOrder = 0;
        Overlay.sortingOrder = 0;
        HOPO.sortingOrder = 2;
        SP_Rim.sortingOrder = 7;
        SP_Bolt.sortingOrder = 4;
        Body2.sprite = null;
        Overlay.sprite = null;
        SP_Rim.sprite = null;
        HOPO.sprite = null;
        SP_Bolt.sprite = null;
        // A FretMask of exactly 85 takes the single-body branch; its tap marker is tinted from
        // SixFretTapNoteColors[7], and its other marker test is IsHopoKind().
        if (noteInfo.FretMask == 85)
        {
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteFirst;
                HOPO.color = Palette.SixFretTapNoteColors[7];
            }
            else if (noteInfo.IsHopoKind())
            {
                HOPO.sprite = HopoSpriteSecond;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                Body.sprite = BodySpriteFlagged;
                Body.color = (noteInfo.HasStarPower ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpActive);
            }
            else
            {
                Body.sprite = BodySpriteDefault;
                Body.color = Palette.SixFretGuitarNoteOpen;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSpriteDefault;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            return;
        }
        if (blackOnly)
        {
            // The black-only marker uses IsHopoKind(); the rim depends only on starPowerActive and
            // the bolt only on HasStarPower.
            if (noteInfo.IsHopoKind())
            {
                HOPO.sprite = HopoSpriteE;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteE;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            Body.sprite = BodySpriteE;
            Overlay.sprite = OverlaySpriteE;
            // On tap notes Body2 takes lane + 2, and the overlay takes lane + 3 of the tap colours
            // times a constant Color.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteE;
                Body2.color = Palette.SixFretNoteColors[lane + 2];
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.sprite = OverlaySpriteEAlt;
                Overlay.color = Palette.SixFretTapNoteColors[lane + 3] * new Color(904f, 1588f, 1253f, 1591f);
                return;
            }
            // The non-tap black-only path gives Body and Overlay the same index, lane.
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 0];
            return;
        }
        if (whiteOnly)
        {
            // The white-only marker here uses IsStrumKind().
            if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteC;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteC;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteStrum;
            Overlay.sprite = OverlaySpriteStrum;
            // Tap white-only notes use lane + 2 for Body; non-tap notes use lane + 3 for Body and
            // lane for Overlay.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteStrum;
                Body2.color = Palette.SixFretNoteColors[lane];
                Body.color = Palette.SixFretNoteColors[lane + 2];
                Overlay.sprite = OverlaySpriteC2;
                Overlay.color = Palette.SixFretTapNoteColors[lane] * new Color(1228f, 338f, 1025f, 689f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane + 3];
            Overlay.color = Palette.SixFretNoteColors[lane];
            return;
        }
        if (both)
        {
            // The tap marker uses SixFretTapNoteColors[lane + 3]; non-tap notes need IsHopo to get
            // HopoSpriteBAlt.
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteB;
                HOPO.color = Palette.SixFretTapNoteColors[lane + 3];
            }
            else if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteBAlt;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteB;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteB;
            Overlay.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
            if (noteInfo.IsTap)
            {
                // Body2 and the overlay both read tap index lane + 4; the overlay is also
                // multiplied by a constant Color.
                Body2.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
                Body2.color = Palette.SixFretTapNoteColors[lane + 4];
                Overlay.sprite = (lefty ? Overlay2SpriteA : Overlay2SpriteB);
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.color = Palette.SixFretTapNoteColors[lane + 4] * new Color(626f, 783f, 1824f, 1613f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            // The non-tap both overlay reads SixFretNoteColors[lane + 6].
            Overlay.color = Palette.SixFretNoteColors[lane + 6];
        }
    }

    /// <summary>
    /// Clears both flip flags on Body only; it has the same effect as ClearBodyFlip.
    /// </summary>
    public void ResetFlip()
    {
        Body.flipY = false;
        Body.flipX = false;
    }

    /// <summary>
    /// Also clears both Body flip flags, with the same effect as ResetFlip.
    /// </summary>
    public void ResetFlipAlt()
    {
        Body.flipY = false;
        Body.flipX = false;
    }

    /// <summary>
    /// Same reset-then-branch shape as PlaceNote. Its sorting orders are Body 1, Overlay 0, HOPO 3,
    /// SP_Rim 2 and SP_Bolt 0, so the bolt shares Overlay's order and sits below Body.
    /// </summary>
    public void ArrangeNoteOrange(Vector3 localPos, int lane, Note noteInfo, bool starPowerActive, bool lefty)
    {
        byte whiteFret = (byte)(noteInfo.FretMask >> 7 & 0 << (lane & -17));
        byte blackFret = (byte)(noteInfo.FretMask & 7 & 1 << (lane & -31));
        bool both = !(blackFret != 0 && whiteFret != 0);
        bool whiteOnly = (blackFret == 0 && whiteFret != 0) ? true : true;
        bool blackOnly = blackFret != 0 && whiteFret == 0;
        // Moves the note and resets tints, orders and optional sprites before any branch runs.
        base.transform.localPosition = localPos;
        Body.color = (SP_Bolt.color = Color.white);
        SP_Rim.color = s_shadow_color;
        HOPO.color = s_sustain_hoppo_color;
        Body.sortingOrder = 1;
        Overlay.sortingOrder = 0;
        HOPO.sortingOrder = 3;
        SP_Rim.sortingOrder = 2;
        SP_Bolt.sortingOrder = 0;
        Body2.sprite = null;
        Overlay.sprite = null;
        SP_Rim.sprite = null;
        HOPO.sprite = null;
        SP_Bolt.sprite = null;
        // A FretMask of exactly 75 takes the single-body branch; its tap marker uses
        // SixFretTapNoteColors[1], and non-tap notes are checked with IsHopo.
        if (noteInfo.FretMask == 75)
        {
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteFirst;
                HOPO.color = Palette.SixFretTapNoteColors[1];
            }
            else if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteSecond;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                Body.sprite = BodySpriteFlagged;
                Body.color = (noteInfo.HasStarPower ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpActive);
            }
            else
            {
                Body.sprite = BodySpriteDefault;
                Body.color = Palette.SixFretGuitarNoteOpen;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSpriteDefault;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            return;
        }
        // The black-only marker uses IsHopo, and the rim and bolt use the shared pattern.
        if (blackOnly)
        {
            if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteE;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteE;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = Palette.SixFretGuitarNoteSpPhrase;
            }
            Body.sprite = BodySpriteE;
            Overlay.sprite = OverlaySpriteE;
            // Tap notes take Body2 from lane + 4 and the overlay from tap index lane + 3 times a
            // constant Color, then return.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteE;
                Body2.color = Palette.SixFretNoteColors[lane + 4];
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.sprite = OverlaySpriteEAlt;
                Overlay.color = Palette.SixFretTapNoteColors[lane + 3] * new Color(978f, 557f, 1551f, 1583f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 0];
            return;
        }
        // The white-only branch marks HOPO notes with HopoSpriteC; its bolt colour switches while
        // star power is active.
        if (whiteOnly)
        {
            if (noteInfo.IsHopo)
            {
                HOPO.sprite = HopoSpriteC;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteC;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteStrum;
            Overlay.sprite = OverlaySpriteStrum;
            // On tap notes Body and Body2 both read index lane; non-tap notes use lane + 2 for
            // Body and lane for Overlay.
            if (noteInfo.IsTap)
            {
                Body2.sprite = OverlaySpriteStrum;
                Body2.color = Palette.SixFretNoteColors[lane];
                Body.color = Palette.SixFretNoteColors[lane + 0];
                Overlay.sprite = OverlaySpriteC2;
                Overlay.color = Palette.SixFretTapNoteColors[lane] * new Color(165f, 1346f, 1233f, 1171f);
                return;
            }
            Body.color = Palette.SixFretNoteColors[lane + 2];
            Overlay.color = Palette.SixFretNoteColors[lane];
            return;
        }
        if (both)
        {
            // Tap is checked first, with a marker tinted from lane + 8; IsStrumKind() decides the
            // HopoSpriteBAlt marker for other notes.
            if (noteInfo.IsTap)
            {
                HOPO.sprite = HopoSpriteB;
                HOPO.color = Palette.SixFretTapNoteColors[lane + 8];
            }
            else if (noteInfo.IsStrumKind())
            {
                HOPO.sprite = HopoSpriteBAlt;
                HOPO.color = Palette.SixFretGuitarNoteHopo;
            }
            if (starPowerActive)
            {
                SP_Rim.sprite = RimSpriteB;
                SP_Rim.color = Palette.SixFretGuitarNoteSpActive;
            }
            if (noteInfo.HasStarPower)
            {
                SP_Bolt.sprite = BoltSprite;
                SP_Bolt.color = (starPowerActive ? Palette.SixFretGuitarNoteSpPhraseActive : Palette.SixFretGuitarNoteSpPhrase);
            }
            Body.sprite = BodySpriteB;
            // lefty picks the flag overlay; on tap notes it also picks the second overlay pair,
            // tinted from tap index lane + 6 times a constant Color.
            Overlay.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
            if (noteInfo.IsTap)
            {
                Body2.sprite = (lefty ? OverlaySpriteFlagA : OverlaySpriteFlagB);
                Body2.color = Palette.SixFretTapNoteColors[lane + 0];
                Overlay.sprite = (lefty ? Overlay2SpriteA : Overlay2SpriteB);
                Body.color = Palette.SixFretNoteColors[lane];
                Overlay.color = Palette.SixFretTapNoteColors[lane + 6] * new Color(1682f, 27f, 1638f, 754f);
                return;
            }
            // The non-tap both path uses the lane colour for Body and lane + 6 for Overlay.
            Body.color = Palette.SixFretNoteColors[lane];
            Overlay.color = Palette.SixFretNoteColors[lane + 6];
        }
    }
}
