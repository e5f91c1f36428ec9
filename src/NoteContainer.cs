/*
 * Moves a note object to its track position and chooses sprites, colors and draw order for its
 * head, body, animation layer and marker renderers. PlaceNote and PlaceNoteAlt both set the
 * position, then apply either the open style through ChangeToUnreal or a fretted style through
 * ChangeToRealisticNote or ChangeToRealisticNote2. Every styling path uses the shared frame index
 * NoteAnimator.currentFrame to pick sprites from the frame arrays, and takes its colors from
 * Palette. The two fretted paths differ only in their sorting orders and in which test picks the
 * chord head under star power.
 */
using UnityEngine;

public class NoteContainer : MonoBehaviour, INoteView, IColorDisplay
{
    public Sprite HeadDefaultSprite;
    public Sprite HeadAlternateSprite;
    public Sprite HeadSpecialSprite;
    public Sprite BodyDefaultSprite;
    public Sprite BodyHopoSprite;
    public Sprite HeadPlainSprite;
    public Sprite HeadHopoSprite;
    public Sprite HeadChordSprite;
    public Sprite BodyOpenSprite;
    public Sprite HeadOpenSprite;
    public Sprite HopoMarkerSprite;

    /// <summary>
    /// Frame arrays are indexed by NoteAnimator.currentFrame, so each array a note uses needs more
    /// entries than the highest frame index that animator reaches.
    /// </summary>
    public Sprite[] PlainAnimFrames;

    public Sprite[] OpenAnimFrames;

    public Sprite[] BodyFrames;

    public Sprite[] SustainAnimFrames;

    public Sprite[] HopoBodyFrames;

    public Sprite[] HopoAnimFrames;

    private Vector3 _scale = default;

    private ColorPalette _theme = default;

    /// <summary>
    /// Each styling method rewrites the sortingOrder of these renderers, so the layer stacking
    /// always matches the style applied most recently.
    /// </summary>
    [SerializeField]
    protected SpriteRenderer Head;

    [SerializeField]
    protected SpriteRenderer Body;

    [SerializeField]
    protected SpriteRenderer Anim;

    [SerializeField]
    protected SpriteRenderer Open_HOPO;

    public Note CurrentNote;

    /// <summary>
    /// Selects the alternate head sprite for tap notes in both fretted paths; the open style
    /// ignores it.
    /// </summary>
    public bool UseAlternateHead;

    public virtual void PlaceNote(Vector3 position, int lane, Note note, bool starPowerActive, bool lefty)
    {
        transform.localPosition = position;
        // The open style is used when FretMask equals 64, or at random when BaseMenu.unrealNotes
        // is on. Random.Range(0, 40) returns an int from 0 to 39, so matching 10 happens in about
        // one of 40 placements, and the roll is repeated on every call.
        if (note.FretMask == 64 || (BaseMenu.unrealNotes && UnityEngine.Random.Range(0, 40) == 10))
        {
            ChangeToUnreal(note, starPowerActive);
            return;
        }
        ChangeToRealisticNote(lane, note, starPowerActive);
    }

    /// <summary>
    /// Uses the same fretted styling as ChangeToRealisticNote, except that the head sits in front
    /// at 1 and the body far back at -106. Under star power, the chord head goes to notes where
    /// IsStrumKind() holds rather than IsHopo.
    /// </summary>
    private void ChangeToRealisticNote2(int lane, Note note, bool starPowerActive)
    {
        Head.sortingOrder = 1;
        Anim.sortingOrder = -1;
        Body.sortingOrder = -106;

        // Star-power notes draw the body from animated frames, using the tap frames for taps, and
        // always draw the animation from HopoAnimFrames.
        if (note.HasStarPower)
        {
            if (note.IsStrumKind())
            {
                Head.sprite = HeadChordSprite;
            }
            else if (note.IsTap)
            {
                Head.sprite = UseAlternateHead ? HeadHopoSprite : HeadPlainSprite;
            }
            else
            {
                Head.sprite = HeadPlainSprite;
            }

            Body.sprite = note.IsTap ? HopoBodyFrames[NoteAnimator.currentFrame] : BodyFrames[NoteAnimator.currentFrame];
            Anim.sprite = HopoAnimFrames[NoteAnimator.currentFrame];
            // With star power active, body and animation use the phrase-active colors; otherwise
            // the body keeps its lane color and only the animation is tinted.
            if (starPowerActive)
            {
                Anim.color = Palette.GuitarNoteAnimSpPhraseActive;
                Body.color = Palette.GuitarNoteSpPhraseActive;
            }
            else
            {
                Anim.color = Palette.GuitarNoteAnimSpPhrase;
                Body.color = Palette.GuitarNoteColors[lane];
            }
        }
        else
        {
            Head.color = Color.white;
            if (note.IsTap)
            {
                Body.sprite = BodyHopoSprite;
                // A null sprite hides the animation layer for plain tap notes.
                Anim.sprite = null;
                if (UseAlternateHead)
                {
                    Head.sprite = HeadAlternateSprite;
                }
                else
                {
                    Head.sprite = HeadDefaultSprite;
                }
            }
            else
            {
                Body.sprite = BodyDefaultSprite;
                Anim.sprite = PlainAnimFrames[NoteAnimator.currentFrame];
                // For example, a note with IsTap false and IsHopo true gets HeadSpecialSprite.
                Head.sprite = note.IsHopo ? HeadSpecialSprite : HeadDefaultSprite;
            }

            if (starPowerActive)
            {
                Anim.color = Palette.GuitarNoteAnimSpActive;
                Body.color = Palette.GuitarNoteSpActive;
            }
            else
            {
                Anim.color = Palette.GuitarNoteAnimColors[lane];
                Body.color = Palette.GuitarNoteColors[lane];
            }
        }

        // Resets the head tint after both branches, which undoes any color ChangeToUnreal gave it.
        // Clearing the marker means an open-style marker from an earlier call does not stay
        // visible.
        Head.color = Color.white;
        Open_HOPO.sprite = null;
    }
    /// <summary>
    /// Makes the same open-or-fretted choice as PlaceNote, including the random roll, but fretted
    /// notes are styled by ChangeToRealisticNote2.
    /// </summary>
    public virtual void PlaceNoteAlt(Vector3 position, int lane, Note note, bool starPowerActive, bool lefty)
    {
        transform.localPosition = position;
        if (note.FretMask == 64 || (BaseMenu.unrealNotes && UnityEngine.Random.Range(0, 40) == 10))
        {
            ChangeToUnreal(note, starPowerActive);
            return;
        }
        ChangeToRealisticNote2(lane, note, starPowerActive);
    }

    /// <summary>
    /// Puts the head at 0, animation at -1 and body at -2, so the head draws over both. Lane
    /// indexes the palette's per-lane color arrays and must lie within their range.
    /// </summary>
    private void ChangeToRealisticNote(int lane, Note note, bool starPowerActive)
    {
        Head.sortingOrder = 0;
        Anim.sortingOrder = -1;
        Body.sortingOrder = -2;

        if (note.HasStarPower)
        {
            if (note.IsHopo)
            {
                Head.sprite = HeadChordSprite;
            }
            else if (note.IsTap)
            {
                Head.sprite = UseAlternateHead ? HeadHopoSprite : HeadPlainSprite;
            }
            else
            {
                Head.sprite = HeadPlainSprite;
            }

            Body.sprite = note.IsTap ? HopoBodyFrames[NoteAnimator.currentFrame] : BodyFrames[NoteAnimator.currentFrame];
            Anim.sprite = HopoAnimFrames[NoteAnimator.currentFrame];
            if (starPowerActive)
            {
                Anim.color = Palette.GuitarNoteAnimSpPhraseActive;
                Body.color = Palette.GuitarNoteSpPhraseActive;
            }
            else
            {
                Anim.color = Palette.GuitarNoteAnimSpPhrase;
                Body.color = Palette.GuitarNoteColors[lane];
            }
        }
        else
        {
            Head.color = Color.white;
            if (note.IsTap)
            {
                Body.sprite = BodyHopoSprite;
                Anim.sprite = null;
                if (UseAlternateHead)
                {
                    Head.sprite = HeadAlternateSprite;
                }
                else
                {
                    Head.sprite = HeadDefaultSprite;
                }
            }
            else
            {
                Body.sprite = BodyDefaultSprite;
                Anim.sprite = PlainAnimFrames[NoteAnimator.currentFrame];
                Head.sprite = note.IsHopo ? HeadSpecialSprite : HeadDefaultSprite;
            }

            if (starPowerActive)
            {
                Anim.color = Palette.GuitarNoteAnimSpActive;
                Body.color = Palette.GuitarNoteSpActive;
            }
            else
            {
                Anim.color = Palette.GuitarNoteAnimColors[lane];
                Body.color = Palette.GuitarNoteColors[lane];
            }
        }
        Head.color = Color.white;
        Open_HOPO.sprite = null;
    }
    public ColorPalette Palette
    {
        get { return _theme; }
        set { _theme = value; }
    }

    public Vector3 Scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    /// <summary>
    /// Stacks the body behind the head and the head behind the animation, with the marker on top at
    /// 0. The first animation sprite set here is replaced by the branch below.
    /// </summary>
    private void ChangeToUnreal(Note note, bool starPowerActive)
    {
        Body.sprite = BodyOpenSprite;
        Body.color = Color.white;

        Head.sprite = HeadOpenSprite;
        Head.color = Palette.guitarNoteOpen;

        Anim.sprite = OpenAnimFrames[NoteAnimator.currentFrame];
        Body.sortingOrder = -3;
        Head.sortingOrder = -2;
        Anim.sortingOrder = -1;

        Open_HOPO.sortingOrder = 0;
        // Star-power notes swap to the sustain animation frames and tint both body and animation
        // with the phrase color.
        if (note.HasStarPower)
        {
            Anim.sprite = SustainAnimFrames[NoteAnimator.currentFrame];
            Body.color = Palette.GuitarNoteSpPhrase;
            Anim.color = Palette.GuitarNoteSpPhrase;
        }
        else
        {
            Anim.sprite = OpenAnimFrames[NoteAnimator.currentFrame];
            Body.color = Color.white;
            Anim.color = Palette.GuitarNoteAnimOpen;
        }

        // The marker appears only when IsTapOrHopo holds; otherwise it is cleared.
        Open_HOPO.sprite = note.IsTapOrHopo ? HopoMarkerSprite : null;

        // Active star power recolors only the head, so body and animation keep the colors set
        // above.
        if (starPowerActive)
        {
            Head.color = Palette.GuitarNoteSpActive;
        }

    }
}
