/*
 * Draws one drum note gem with four stacked sprite renderers (Head, Body, Anim and Overlay),
 * choosing sprites and tints from the note's flags, the star-power state and the inspector
 * toggles. ShowKickNote, PlaceNote and ShowSnareNote run the same decision tree and differ only in
 * the sortingOrder values they assign. Each call first resets every renderer, then takes one of
 * three paths: lane 4, a note with basic frets (drawn mirrored or normal), or a note without them.
 * After the last two paths, a ghost step and then a brightness step adjust scale and colour. Scale
 * and Palette must be assigned before a call, and the animated sprites come from the shared frame
 * index NoteAnimator.currentFrame.
 */
using UnityEngine;

/// <summary>
/// With ExecuteAlways, Awake also runs in the editor outside play mode, so the cached layer ids
/// exist there as well.
/// </summary>
[ExecuteAlways]
public class DrumsNoteContainer : UnityEngine.MonoBehaviour, INoteView, IColorDisplay
{
    /// <summary>
    /// Sprite assets assigned in the inspector. Which one a call uses depends on lane,
    /// HasBasicFrets, IsMirrored, star power and the ghost and accent flags.
    /// </summary>
    public UnityEngine.Sprite NormalHeadSprite;
    public UnityEngine.Sprite NormalBodySprite;
    public UnityEngine.Sprite HoldBodySprite;
    public UnityEngine.Sprite PlainHeadSprite;
    /// <summary>
    /// Every sprite array is indexed by NoteAnimator.currentFrame, so each array read on a path
    /// must have more entries than the largest frame index, or that call throws
    /// IndexOutOfRangeException.
    /// </summary>
    public UnityEngine.Sprite[] SustainOverlaySprites;
    public UnityEngine.Sprite[] SustainBodySprites;
    public UnityEngine.Sprite[] HoldAnimSprites;
    public UnityEngine.Sprite[] SustainHeadSprites;
    public UnityEngine.Sprite SustainHeadStartSprite;
    public UnityEngine.Sprite HoldHeadSprite;
    public UnityEngine.Sprite LongHeadSprite;
    public UnityEngine.Sprite TapBodySprite;
    public UnityEngine.Sprite ReleaseHeadSprite;
    public UnityEngine.Sprite ReleaseBodySprite;
    public UnityEngine.Sprite[] SustainReleaseHeadSprites;
    public UnityEngine.Sprite[] LongAnimSprites;
    public UnityEngine.Sprite FrontHeadSprite;
    public UnityEngine.Sprite FrontBodySprite;
    public UnityEngine.Sprite ShortBodySprite;
    public UnityEngine.Sprite ShortHeadSprite;
    public UnityEngine.Sprite[] FrontOverlaySprites;
    public UnityEngine.Sprite[] ShortAnimSprites;
    public UnityEngine.Sprite[] ShortOverlaySprites;
    public UnityEngine.Sprite HighlightHeadSprite;
    public UnityEngine.Sprite HighlightBodySprite;
    public UnityEngine.Sprite[] HighlightOverlaySprites;
    public UnityEngine.Sprite[] HighlightAnimSprites;
    /// <summary>
    /// The group's sortingLayerID chooses the layer for the whole gem. The four renderers'
    /// sortingOrder values then stack them inside the group, with higher values drawn on top.
    /// </summary>
    public UnityEngine.Rendering.SortingGroup NoteSortingGroup;
    /// <summary>
    /// When true, notes with HasDrumActivation get doubled Body and Anim tints and a replaced Head
    /// tint as the last step of a show call.
    /// </summary>
    public bool ApplyBrightness;
    /// <summary>
    /// The four layers of one gem. They are serialized references, so all four must be wired in the
    /// inspector because every show call writes to each of them.
    /// </summary>
    [SerializeField] protected SpriteRenderer Head;
    [SerializeField] protected SpriteRenderer Body;
    [SerializeField] protected SpriteRenderer Anim;
    [SerializeField] protected SpriteRenderer Overlay;
    /// <summary>
    /// Sorting layer ids looked up once in Awake and reused on every call, which saves a name
    /// lookup per note.
    /// </summary>
    private int kickLayerId;
    private int notesLayerId;
    /// <summary>
    /// Backing field for Scale. It starts as the zero vector until assigned, and a show call copies
    /// it straight to localScale.
    /// </summary>
    private Vector3 scale;
    private ColorPalette palette;

    /// <summary>
    /// When true, the ghost and accent flags are ignored everywhere. The note then keeps the plain
    /// sprites, full scale and unchanged alpha.
    /// </summary>
    public bool IsMuted;
    /// <summary>
    /// Selects the alternate sprite set and colour rules for notes with basic frets. It has no
    /// effect on lane 4 or on notes without basic frets.
    /// </summary>
    public bool IsMirrored;

    /// <summary>
    /// The base local scale a show call applies. Ghost notes get 0.85 times this value, so callers
    /// set the full-size value here.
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
    /// Resolves the two sorting layer names into ids. The show calls read kickLayerId and
    /// notesLayerId, so they depend on Awake having run first.
    /// </summary>
    private void Awake()
    {
        kickLayerId = SortingLayer.NameToID("Kick / Open Notes");
        notesLayerId = SortingLayer.NameToID("Notes");
    }


    /// <summary>
    /// Positions and dresses the gem for one note. The lane value 4 gets the separate
    /// single-sprite-set path, and any other lane is used as an index into the palette's tom or
    /// cymbal colour lists.
    /// </summary>
    public void ShowKickNote(Vector3 position, int lane, Note note, bool starPowerActive, bool extraFlag = false)
    {
        // All four renderers are cleared to no sprite and a white tint first. Each branch below
        // sets only some of them, so without this reset a sprite or colour from an earlier call
        // would stay visible.
        transform.localPosition = position;
        Body.sprite = null;
        Overlay.sprite = null;
        Anim.sprite = null;
        Head.sprite = null;

        Body.color = Color.white;
        Anim.color = Color.white;
        Head.color = Color.white;
        Overlay.color = Color.white;

        // Sets full scale on every call, so a gem shrunk by an earlier ghost note returns to full
        // size.
        transform.localScale = Scale;

        // Lane 4 uses the highlight sprites on the kick layer and returns early, so the ghost and
        // brightness steps never apply to it. A lane-4 ghost note keeps full Scale and alpha.
        if (lane == 4)
        {
            // Orders for this path: Body 5 sits on top, then Head and Overlay at 1, then Anim at
            // -1.
            NoteSortingGroup.sortingLayerID = kickLayerId;
            Head.sortingOrder = 1;
            Anim.sortingOrder = -1;
            Body.sortingOrder = 5;
            Overlay.sortingOrder = 1;

            Body.sprite = HighlightBodySprite;
            Head.sprite = HighlightHeadSprite;
            Anim.sprite = HighlightAnimSprites[NoteAnimator.currentFrame];

            // The overlay sprite appears only on star-power notes. Otherwise Overlay stays empty
            // from the reset.
            if (note.HasStarPower)
            {
                Overlay.sprite = HighlightOverlaySprites[NoteAnimator.currentFrame];
                Overlay.color = Palette.DrumsNoteKickOverlaySpPhrase;
            }

            // Picks the Body and Anim tints from four palette pairs keyed by two flags. For
            // example, starPowerActive false with a star-power note gives the SpPhrase pair.
            if (starPowerActive)
            {
                if (note.HasStarPower)
                {
                    Anim.color = Palette.DrumNoteAnimKickSpPhraseActive;
                    Body.color = Palette.DrumNoteKickSpPhraseActive;
                }
                else
                {
                    Anim.color = Palette.DrumNoteAnimKickSpActive;
                    Body.color = Palette.DrumNoteKickSpActive;
                }
            }
            else
            {
                if (note.HasStarPower)
                {
                    Anim.color = Palette.DrumNoteAnimKickSpPhrase;
                    Body.color = Palette.DrumNoteKickSpPhrase;
                }
                else
                {
                    Anim.color = Palette.DrumNoteAnimKick;
                    Body.color = Palette.DrumNoteKick;
                }
            }

            return;
        }

        // Default orders for the other paths. Some branches below raise Overlay from -119 when
        // they give it a sprite.
        NoteSortingGroup.sortingLayerID = notesLayerId;
        Head.sortingOrder = 1;
        Anim.sortingOrder = -1;
        Body.sortingOrder = 7;
        Overlay.sortingOrder = -119;

        // A note with basic frets uses the tom-named palette entries. A note without them goes to
        // the cymbal-named branch.
        if (note.HasBasicFrets)
        {
            if (IsMirrored)
            {
                // Sprite choice precedence is ghost, then accent, then plain. Only the plain case
                // fills Anim, so ghost and accent mirrored notes show no Anim layer.
                if (!IsMuted && note.HasDrumsGhost)
                {
                    Body.sprite = ReleaseBodySprite;
                    Head.sprite = ReleaseHeadSprite;
                }
                else if (!IsMuted && note.HasDrumsAccent)
                {
                    Body.sprite = TapBodySprite;
                    Head.sprite = SustainReleaseHeadSprites[NoteAnimator.currentFrame];
                }
                else
                {
                    Body.sprite = TapBodySprite;
                    Anim.sprite = LongAnimSprites[NoteAnimator.currentFrame];
                    Head.sprite = LongHeadSprite;
                }

                // In mirrored mode a star-power note tints Body, Anim and Head from phrase
                // colours. Head is not reset to white afterwards, unlike the non-mirrored branch.
                if (note.HasStarPower)
                {
                    Body.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Anim.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    // Head alone depends on starPowerActive here. Body and Anim get the same
                    // colour in both states.
                    Head.color = starPowerActive
                        ? Palette.DrumNoteAnimTomSpPhraseActive
                        : Palette.DrumNoteTomSpActive;
                }
                else if (starPowerActive)
                {
                    Anim.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Body.color = Palette.DrumNoteTomSpPhraseActive;
                }
                else
                {
                    // Lane indexes the palette's tom colour lists, so lane must be a valid index
                    // into them.
                    Body.color = Palette.DrumTomColors[lane];
                    Anim.color = Palette.DrumAnimTomColors[lane];
                }
            }
            else
            {
                // A non-mirrored star-power note never gets an Anim sprite. Its moving part is the
                // animated Body and Overlay frames instead.
                if (note.HasStarPower)
                {
                    if (!IsMuted && note.HasDrumsGhost)
                    {
                        Head.sprite = SustainHeadStartSprite;
                    }
                    else if (!IsMuted && note.HasDrumsAccent)
                    {
                        Head.sprite = SustainHeadSprites[NoteAnimator.currentFrame];
                    }
                    else
                    {
                        Head.sprite = PlainHeadSprite;
                    }

                    Body.sprite = SustainBodySprites[NoteAnimator.currentFrame];
                    Overlay.sprite = SustainOverlaySprites[NoteAnimator.currentFrame];
                    // Raises Overlay from -119 to -1, which places it with Anim and under Head at
                    // 1.
                    Overlay.sortingOrder = -1;

                    if (starPowerActive)
                    {
                        Overlay.color = Palette.DrumNoteAnimTomSpPhraseActive;
                        Body.color = Palette.DrumNoteTomSpPhraseActive;
                    }
                    else
                    {
                        Overlay.color = Palette.DrumNoteAnimTomSpPhrase;
                        Body.color = Palette.DrumTomColors[lane];
                    }
                }
                else
                {
                    // A ghost swaps in the hold sprites and leaves Anim empty. Any other note gets
                    // the animated hold frames.
                    if (!IsMuted && note.HasDrumsGhost)
                    {
                        Body.sprite = HoldBodySprite;
                        Head.sprite = HoldHeadSprite;
                    }
                    else
                    {
                        Body.sprite = NormalBodySprite;
                        Anim.sprite = HoldAnimSprites[NoteAnimator.currentFrame];
                        Head.sprite = NormalHeadSprite;
                    }

                    // An accent adds an animated overlay on top of the chosen sprites. The ghost
                    // test does not exclude it, so a note can be both ghost and accent.
                    if (!IsMuted && note.HasDrumsAccent)
                    {
                        Overlay.sprite = SustainHeadSprites[NoteAnimator.currentFrame];
                        Overlay.sortingOrder = 0;
                    }

                    Overlay.color = Color.white;

                    if (starPowerActive)
                    {
                        Body.color = Palette.DrumNoteTomSpActive;
                        Anim.color = Palette.DrumNoteAnimTomSpActive;
                    }
                    else
                    {
                        Body.color = Palette.DrumTomColors[lane];
                        Anim.color = Palette.DrumAnimTomColors[lane];
                    }
                }

                // Every non-mirrored note with basic frets ends with a white Head here, whatever
                // the star-power state.
                Head.color = Color.white;
            }
        }
        else
        {
            // Notes without basic frets take the cymbal-named palette entries.
            if (note.HasStarPower)
            {
                // Lifts Overlay from -119 to 0 in this method so the star-power overlay frames are
                // visible above Anim.
                Overlay.sortingOrder = 0;
                Body.sprite = FrontBodySprite;
                Head.sprite = FrontHeadSprite;
                Overlay.sprite = FrontOverlaySprites[NoteAnimator.currentFrame];

                if (starPowerActive)
                {
                    Overlay.color = Palette.DrumNoteAnimCymSpPhraseActive;
                    Body.color = Palette.DrumNoteCymSpPhraseActive;
                }
                else
                {
                    Overlay.color = Palette.DrumNoteAnimCymSpPhrase;
                    Body.color = Palette.DrumCymColors[lane];
                }
            }
            else
            {
                if (!IsMuted && note.HasDrumsGhost)
                {
                    Head.sprite = ShortHeadSprite;
                    Body.sprite = ShortBodySprite;
                }
                else
                {
                    Head.sprite = FrontHeadSprite;
                    Body.sprite = FrontBodySprite;
                    Anim.sprite = ShortAnimSprites[NoteAnimator.currentFrame];
                }

                Overlay.color = Color.white;
            }

            // This runs after both star-power cases. On a star-power note it swaps the overlay
            // sprite for the short-overlay frame but keeps the phrase tint already set on Overlay.
            if (!IsMuted && note.HasDrumsAccent)
            {
                Overlay.sprite = ShortOverlaySprites[NoteAnimator.currentFrame];
                Overlay.sortingOrder = 1;
            }

            // This runs after the star-power branch, so the final Body and Anim tints of every
            // cymbal-style note come from here. The star-power phrase colours survive only on
            // Overlay.
            if (starPowerActive)
            {
                Body.color = Palette.DrumNoteCymSpActive;
                Anim.color = Palette.DrumNoteAnimCymSpActive;
            }
            else
            {
                Body.color = Palette.DrumCymColors[lane];
                Anim.color = Palette.DrumAnimCymColors[lane];
            }
        }

        // Ghost handling runs after all tints are chosen, so it only rewrites alpha and keeps the
        // RGB from the branches above.
        if (!IsMuted && note.HasDrumsGhost)
        {
            transform.localScale = Scale * 0.85f;

            // Star-power ghosts fade to 0.75 alpha on Anim, Body and Overlay. Other ghosts keep
            // alpha 1.
            float alpha = 1f;
            if (note.HasStarPower)
            {
                alpha = 0.75f;
            }

            // Head alpha is 0.85 for every ghost, whatever the star-power state.
            Color tint = Head.color;
            tint.a = 0.85f;
            Head.color = tint;

            tint = Anim.color;
            tint.a = alpha;
            Anim.color = tint;

            tint = Body.color;
            tint.a = alpha;
            Body.color = tint;

            tint = Overlay.color;
            tint.a = alpha;
            Overlay.color = tint;
        }

        // Runs last, after the ghost step, so it also doubles any ghost alpha. For example, Body
        // (0.5, 0.25, 1, 0.75) becomes (1, 0.5, 2, 1.5), because Unity's Color multiplication
        // scales all four channels.
        if (ApplyBrightness && note.HasDrumActivation)
        {
            Body.color *= 2f;
            Anim.color *= 2f;

            // Head is replaced, not multiplied. This discards both the branch's Head tint and the
            // ghost's 0.85 alpha.
            if (note.HasBasicFrets)
            {
                Head.color = Palette.DrumNoteTomSpActive * 2f;
            }
            else
            {
                Head.color = Palette.DrumNoteCymSpActive * 2f;
            }
        }
    }

    /// <summary>
    /// Runs the same decision tree as ShowKickNote. Only the sortingOrder values differ: Head 0
    /// above Anim -1, Body -2 and the default Overlay -3.
    /// </summary>
    public void PlaceNote(Vector3 position, int lane, Note note, bool starPowerActive, bool extraFlag = false)
    {
        transform.localPosition = position;
        Body.sprite = null;
        Overlay.sprite = null;
        Anim.sprite = null;
        Head.sprite = null;

        Body.color = Color.white;
        Anim.color = Color.white;
        Head.color = Color.white;
        Overlay.color = Color.white;

        transform.localScale = Scale;

        // The kick path here puts Head on top at 0 and Body at -2, under Anim and Overlay.
        if (lane == 4)
        {
            NoteSortingGroup.sortingLayerID = kickLayerId;
            Head.sortingOrder = 0;
            Anim.sortingOrder = -1;
            Body.sortingOrder = -2;
            Overlay.sortingOrder = 1;

            Body.sprite = HighlightBodySprite;
            Head.sprite = HighlightHeadSprite;
            Anim.sprite = HighlightAnimSprites[NoteAnimator.currentFrame];

            if (note.HasStarPower)
            {
                Overlay.sprite = HighlightOverlaySprites[NoteAnimator.currentFrame];
                Overlay.color = Palette.DrumsNoteKickOverlaySpPhrase;
            }

            if (starPowerActive)
            {
                if (note.HasStarPower)
                {
                    Anim.color = Palette.DrumNoteAnimKickSpPhraseActive;
                    Body.color = Palette.DrumNoteKickSpPhraseActive;
                }
                else
                {
                    Anim.color = Palette.DrumNoteAnimKickSpActive;
                    Body.color = Palette.DrumNoteKickSpActive;
                }
            }
            else
            {
                if (note.HasStarPower)
                {
                    Anim.color = Palette.DrumNoteAnimKickSpPhrase;
                    Body.color = Palette.DrumNoteKickSpPhrase;
                }
                else
                {
                    Anim.color = Palette.DrumNoteAnimKick;
                    Body.color = Palette.DrumNoteKick;
                }
            }

            return;
        }

        // With Overlay at -3 by default, an overlay stays under the other layers unless a branch
        // below raises it.
        NoteSortingGroup.sortingLayerID = notesLayerId;
        Head.sortingOrder = 0;
        Anim.sortingOrder = -1;
        Body.sortingOrder = -2;
        Overlay.sortingOrder = -3;

        if (note.HasBasicFrets)
        {
            if (IsMirrored)
            {
                if (!IsMuted && note.HasDrumsGhost)
                {
                    Body.sprite = ReleaseBodySprite;
                    Head.sprite = ReleaseHeadSprite;
                }
                else if (!IsMuted && note.HasDrumsAccent)
                {
                    Body.sprite = TapBodySprite;
                    Head.sprite = SustainReleaseHeadSprites[NoteAnimator.currentFrame];
                }
                else
                {
                    Body.sprite = TapBodySprite;
                    Anim.sprite = LongAnimSprites[NoteAnimator.currentFrame];
                    Head.sprite = LongHeadSprite;
                }

                if (note.HasStarPower)
                {
                    Body.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Anim.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Head.color = starPowerActive
                        ? Palette.DrumNoteAnimTomSpPhraseActive
                        : Palette.DrumNoteTomSpActive;
                }
                else if (starPowerActive)
                {
                    Anim.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Body.color = Palette.DrumNoteTomSpPhraseActive;
                }
                else
                {
                    Body.color = Palette.DrumTomColors[lane];
                    Anim.color = Palette.DrumAnimTomColors[lane];
                }
            }
            else
            {
                if (note.HasStarPower)
                {
                    if (!IsMuted && note.HasDrumsGhost)
                    {
                        Head.sprite = SustainHeadStartSprite;
                    }
                    else if (!IsMuted && note.HasDrumsAccent)
                    {
                        Head.sprite = SustainHeadSprites[NoteAnimator.currentFrame];
                    }
                    else
                    {
                        Head.sprite = PlainHeadSprite;
                    }

                    Body.sprite = SustainBodySprites[NoteAnimator.currentFrame];
                    Overlay.sprite = SustainOverlaySprites[NoteAnimator.currentFrame];
                    // Raises Overlay from -3 to -1, the same order as Anim and above Body at -2.
                    Overlay.sortingOrder = -1;

                    if (starPowerActive)
                    {
                        Overlay.color = Palette.DrumNoteAnimTomSpPhraseActive;
                        Body.color = Palette.DrumNoteTomSpPhraseActive;
                    }
                    else
                    {
                        Overlay.color = Palette.DrumNoteAnimTomSpPhrase;
                        Body.color = Palette.DrumTomColors[lane];
                    }
                }
                else
                {
                    if (!IsMuted && note.HasDrumsGhost)
                    {
                        Body.sprite = HoldBodySprite;
                        Head.sprite = HoldHeadSprite;
                    }
                    else
                    {
                        Body.sprite = NormalBodySprite;
                        Anim.sprite = HoldAnimSprites[NoteAnimator.currentFrame];
                        Head.sprite = NormalHeadSprite;
                    }

                    if (!IsMuted && note.HasDrumsAccent)
                    {
                        Overlay.sprite = SustainHeadSprites[NoteAnimator.currentFrame];
                        // The accent overlay goes to 1, above Head at 0.
                        Overlay.sortingOrder = 1;
                    }

                    Overlay.color = Color.white;

                    if (starPowerActive)
                    {
                        Body.color = Palette.DrumNoteTomSpActive;
                        Anim.color = Palette.DrumNoteAnimTomSpActive;
                    }
                    else
                    {
                        Body.color = Palette.DrumTomColors[lane];
                        Anim.color = Palette.DrumAnimTomColors[lane];
                    }
                }

                Head.color = Color.white;
            }
        }
        else
        {
            if (note.HasStarPower)
            {
                // The star-power cymbal overlay goes to 1, above Head, Anim and Body.
                Overlay.sortingOrder = 1;
                Body.sprite = FrontBodySprite;
                Head.sprite = FrontHeadSprite;
                Overlay.sprite = FrontOverlaySprites[NoteAnimator.currentFrame];

                if (starPowerActive)
                {
                    Overlay.color = Palette.DrumNoteAnimCymSpPhraseActive;
                    Body.color = Palette.DrumNoteCymSpPhraseActive;
                }
                else
                {
                    Overlay.color = Palette.DrumNoteAnimCymSpPhrase;
                    Body.color = Palette.DrumCymColors[lane];
                }
            }
            else
            {
                if (!IsMuted && note.HasDrumsGhost)
                {
                    Head.sprite = ShortHeadSprite;
                    Body.sprite = ShortBodySprite;
                }
                else
                {
                    Head.sprite = FrontHeadSprite;
                    Body.sprite = FrontBodySprite;
                    Anim.sprite = ShortAnimSprites[NoteAnimator.currentFrame];
                }

                Overlay.color = Color.white;
            }

            if (!IsMuted && note.HasDrumsAccent)
            {
                Overlay.sprite = ShortOverlaySprites[NoteAnimator.currentFrame];
                Overlay.sortingOrder = 1;
            }

            if (starPowerActive)
            {
                Body.color = Palette.DrumNoteCymSpActive;
                Anim.color = Palette.DrumNoteAnimCymSpActive;
            }
            else
            {
                Body.color = Palette.DrumCymColors[lane];
                Anim.color = Palette.DrumAnimCymColors[lane];
            }
        }

        // Same ghost rule as ShowKickNote: 0.85 scale, 0.85 Head alpha, and 0.75 alpha on the
        // other layers for star-power ghosts.
        if (!IsMuted && note.HasDrumsGhost)
        {
            transform.localScale = Scale * 0.85f;

            float alpha = 1f;
            if (note.HasStarPower)
            {
                alpha = 0.75f;
            }

            Color tint = Head.color;
            tint.a = 0.85f;
            Head.color = tint;

            tint = Anim.color;
            tint.a = alpha;
            Anim.color = tint;

            tint = Body.color;
            tint.a = alpha;
            Body.color = tint;

            tint = Overlay.color;
            tint.a = alpha;
            Overlay.color = tint;
        }

        // Same brightness rule as ShowKickNote, again after the ghost step, so ghost alpha is
        // doubled too.
        if (ApplyBrightness && note.HasDrumActivation)
        {
            Body.color *= 2f;
            Anim.color *= 2f;

            if (note.HasBasicFrets)
            {
                Head.color = Palette.DrumNoteTomSpActive * 2f;
            }
            else
            {
                Head.color = Palette.DrumNoteCymSpActive * 2f;
            }
        }
    }
    /// <summary>
    /// The colour source for every tint except white. It must be assigned before any show call that
    /// reaches a palette read, and the renderers are retinted only on the next show call.
    /// </summary>
    public ColorPalette Palette
    {
        get
        {
            return palette;
        }
        set
        {
            palette = value;
        }
    }
    /// <summary>
    /// Runs the same decision tree as the two methods above. Only the sorting orders differ: Body
    /// is pushed far below the others on the kick path and far above them elsewhere.
    /// </summary>
    public void ShowSnareNote(Vector3 position, int lane, Note note, bool starPowerActive, bool extraFlag = false)
    {
        transform.localPosition = position;
        Body.sprite = null;
        Overlay.sprite = null;
        Anim.sprite = null;
        Head.sprite = null;

        Body.color = Color.white;
        Anim.color = Color.white;
        Head.color = Color.white;
        Overlay.color = Color.white;

        transform.localScale = Scale;

        if (lane == 4)
        {
            NoteSortingGroup.sortingLayerID = kickLayerId;
            Head.sortingOrder = 0;
            Anim.sortingOrder = -1;
            // On the kick path Body sits at -109, under Anim, Head and Overlay.
            Body.sortingOrder = -109;
            Overlay.sortingOrder = 1;

            Body.sprite = HighlightBodySprite;
            Head.sprite = HighlightHeadSprite;
            Anim.sprite = HighlightAnimSprites[NoteAnimator.currentFrame];

            if (note.HasStarPower)
            {
                Overlay.sprite = HighlightOverlaySprites[NoteAnimator.currentFrame];
                Overlay.color = Palette.DrumsNoteKickOverlaySpPhrase;
            }

            if (starPowerActive)
            {
                if (note.HasStarPower)
                {
                    Anim.color = Palette.DrumNoteAnimKickSpPhraseActive;
                    Body.color = Palette.DrumNoteKickSpPhraseActive;
                }
                else
                {
                    Anim.color = Palette.DrumNoteAnimKickSpActive;
                    Body.color = Palette.DrumNoteKickSpActive;
                }
            }
            else
            {
                if (note.HasStarPower)
                {
                    Anim.color = Palette.DrumNoteAnimKickSpPhrase;
                    Body.color = Palette.DrumNoteKickSpPhrase;
                }
                else
                {
                    Anim.color = Palette.DrumNoteAnimKick;
                    Body.color = Palette.DrumNoteKick;
                }
            }

            return;
        }

        NoteSortingGroup.sortingLayerID = notesLayerId;
        Head.sortingOrder = 0;
        Anim.sortingOrder = -1;
        // Outside the kick path Body starts at 115 and the default Overlay at 68, both above Head
        // at 0. The branches below lower Overlay to -1 or 1 when they set one.
        Body.sortingOrder = 115;
        Overlay.sortingOrder = 68;

        if (note.HasBasicFrets)
        {
            if (IsMirrored)
            {
                if (!IsMuted && note.HasDrumsGhost)
                {
                    Body.sprite = ReleaseBodySprite;
                    Head.sprite = ReleaseHeadSprite;
                }
                else if (!IsMuted && note.HasDrumsAccent)
                {
                    Body.sprite = TapBodySprite;
                    Head.sprite = SustainReleaseHeadSprites[NoteAnimator.currentFrame];
                }
                else
                {
                    Body.sprite = TapBodySprite;
                    Anim.sprite = LongAnimSprites[NoteAnimator.currentFrame];
                    Head.sprite = LongHeadSprite;
                }

                if (note.HasStarPower)
                {
                    Body.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Anim.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Head.color = starPowerActive
                        ? Palette.DrumNoteAnimTomSpPhraseActive
                        : Palette.DrumNoteTomSpActive;
                }
                else if (starPowerActive)
                {
                    Anim.color = Palette.DrumNoteAnimTomSpPhraseActive;
                    Body.color = Palette.DrumNoteTomSpPhraseActive;
                }
                else
                {
                    Body.color = Palette.DrumTomColors[lane];
                    Anim.color = Palette.DrumAnimTomColors[lane];
                }
            }
            else
            {
                if (note.HasStarPower)
                {
                    if (!IsMuted && note.HasDrumsGhost)
                    {
                        Head.sprite = SustainHeadStartSprite;
                    }
                    else if (!IsMuted && note.HasDrumsAccent)
                    {
                        Head.sprite = SustainHeadSprites[NoteAnimator.currentFrame];
                    }
                    else
                    {
                        Head.sprite = PlainHeadSprite;
                    }

                    Body.sprite = SustainBodySprites[NoteAnimator.currentFrame];
                    Overlay.sprite = SustainOverlaySprites[NoteAnimator.currentFrame];
                    Overlay.sortingOrder = -1;

                    if (starPowerActive)
                    {
                        Overlay.color = Palette.DrumNoteAnimTomSpPhraseActive;
                        Body.color = Palette.DrumNoteTomSpPhraseActive;
                    }
                    else
                    {
                        Overlay.color = Palette.DrumNoteAnimTomSpPhrase;
                        Body.color = Palette.DrumTomColors[lane];
                    }
                }
                else
                {
                    if (!IsMuted && note.HasDrumsGhost)
                    {
                        Body.sprite = HoldBodySprite;
                        Head.sprite = HoldHeadSprite;
                    }
                    else
                    {
                        Body.sprite = NormalBodySprite;
                        Anim.sprite = HoldAnimSprites[NoteAnimator.currentFrame];
                        Head.sprite = NormalHeadSprite;
                    }

                    if (!IsMuted && note.HasDrumsAccent)
                    {
                        Overlay.sprite = SustainHeadSprites[NoteAnimator.currentFrame];
                        Overlay.sortingOrder = 1;
                    }

                    Overlay.color = Color.white;

                    if (starPowerActive)
                    {
                        Body.color = Palette.DrumNoteTomSpActive;
                        Anim.color = Palette.DrumNoteAnimTomSpActive;
                    }
                    else
                    {
                        Body.color = Palette.DrumTomColors[lane];
                        Anim.color = Palette.DrumAnimTomColors[lane];
                    }
                }

                Head.color = Color.white;
            }
        }
        else
        {
            if (note.HasStarPower)
            {
                Overlay.sortingOrder = 1;
                Body.sprite = FrontBodySprite;
                Head.sprite = FrontHeadSprite;
                Overlay.sprite = FrontOverlaySprites[NoteAnimator.currentFrame];

                if (starPowerActive)
                {
                    Overlay.color = Palette.DrumNoteAnimCymSpPhraseActive;
                    Body.color = Palette.DrumNoteCymSpPhraseActive;
                }
                else
                {
                    Overlay.color = Palette.DrumNoteAnimCymSpPhrase;
                    Body.color = Palette.DrumCymColors[lane];
                }
            }
            else
            {
                if (!IsMuted && note.HasDrumsGhost)
                {
                    Head.sprite = ShortHeadSprite;
                    Body.sprite = ShortBodySprite;
                }
                else
                {
                    Head.sprite = FrontHeadSprite;
                    Body.sprite = FrontBodySprite;
                    Anim.sprite = ShortAnimSprites[NoteAnimator.currentFrame];
                }

                Overlay.color = Color.white;
            }

            if (!IsMuted && note.HasDrumsAccent)
            {
                Overlay.sprite = ShortOverlaySprites[NoteAnimator.currentFrame];
                Overlay.sortingOrder = 1;
            }

            if (starPowerActive)
            {
                Body.color = Palette.DrumNoteCymSpActive;
                Anim.color = Palette.DrumNoteAnimCymSpActive;
            }
            else
            {
                Body.color = Palette.DrumCymColors[lane];
                Anim.color = Palette.DrumAnimCymColors[lane];
            }
        }

        // Same ghost rule as the other methods, applied to this method's sprite layering.
        if (!IsMuted && note.HasDrumsGhost)
        {
            transform.localScale = Scale * 0.85f;

            float alpha = 1f;
            if (note.HasStarPower)
            {
                alpha = 0.75f;
            }

            Color tint = Head.color;
            tint.a = 0.85f;
            Head.color = tint;

            tint = Anim.color;
            tint.a = alpha;
            Anim.color = tint;

            tint = Body.color;
            tint.a = alpha;
            Body.color = tint;

            tint = Overlay.color;
            tint.a = alpha;
            Overlay.color = tint;
        }

        // Same brightness doubling and Head replacement as the other two methods.
        if (ApplyBrightness && note.HasDrumActivation)
        {
            Body.color *= 2f;
            Anim.color *= 2f;

            if (note.HasBasicFrets)
            {
                Head.color = Palette.DrumNoteTomSpActive * 2f;
            }
            else
            {
                Head.color = Palette.DrumNoteCymSpActive * 2f;
            }
        }
    }
}
