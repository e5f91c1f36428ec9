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

    public Sprite[] PlainAnimFrames;

    public Sprite[] OpenAnimFrames;

    public Sprite[] BodyFrames;

    public Sprite[] SustainAnimFrames;

    public Sprite[] HopoBodyFrames;

    public Sprite[] HopoAnimFrames;

    private Vector3 _3DPos = default;

    private ColorPalette _noteSprite = default;

    [SerializeField]
    protected SpriteRenderer Head;

    [SerializeField]
    protected SpriteRenderer Body;

    [SerializeField]
    protected SpriteRenderer Anim;

    [SerializeField]
    protected SpriteRenderer Open_HOPO;

    public Note CurrentNote;

    public ColorPalette ColorSource { get => Theme; set => Theme = value; }

    public Vector3 baseScale { set => PositionOffset = value; }

    public bool UseAlternateHead;

    public void SetActiveTheme(ColorPalette settings)
    {
        _noteSprite = settings;
    }

    public ColorPalette GetActiveTheme()
    {
        return _noteSprite;
    }

    public void SetPositionOffset(Vector3 position)
    {
        _3DPos = position;
    }

    public virtual void PlaceNote(Vector3 notePos, int note2DType, Note trackDetails, bool starNote, bool isDraggingOpenNote)
    {
        transform.localPosition = notePos;
        if (trackDetails.FretMask == 64 || (BaseMenu.unrealNotes && UnityEngine.Random.Range(0, 40) == 10))
        {
            ChangeToUnreal(trackDetails, starNote);
            return;
        }
        ChangeToRealisticNote(note2DType, trackDetails, starNote);
    }

    public Vector3 GetPositionOffset()
    {
        return _3DPos;
    }

    private void ChangeToRealisticNote2(int note2DType, Note trackDetails, bool starNote)
    {
        Head.sortingOrder = 1;
        Anim.sortingOrder = -1;
        Body.sortingOrder = -106;

        if (trackDetails.HasStarPower)
        {
            if (trackDetails.IsStrumKind())
            {
                Head.sprite = HeadChordSprite;
            }
            else if (trackDetails.IsTap)
            {
                Head.sprite = UseAlternateHead ? HeadHopoSprite : HeadPlainSprite;
            }
            else
            {
                Head.sprite = HeadPlainSprite;
            }

            Body.sprite = trackDetails.IsTap ? HopoBodyFrames[NoteAnimator.currentFrame] : BodyFrames[NoteAnimator.currentFrame];
            Anim.sprite = HopoAnimFrames[NoteAnimator.currentFrame];
            if (starNote)
            {
                Anim.color = GetActiveTheme().GuitarNoteAnimSpPhraseActive;
                Body.color = GetActiveTheme().GuitarNoteSpPhraseActive;
            }
            else
            {
                Anim.color = Theme.GuitarNoteAnimSpPhrase;
                Body.color = Theme.GuitarNoteColors[note2DType];
            }
        }
        else
        {
            Head.color = Color.white;
            if (trackDetails.IsTap)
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
                Head.sprite = trackDetails.IsHopo ? HeadSpecialSprite : HeadDefaultSprite;
            }

            if (starNote)
            {
                Anim.color = Theme.GuitarNoteAnimSpActive;
                Body.color = GetActiveTheme().GuitarNoteSpActive;
            }
            else
            {
                Anim.color = GetCurrentTheme().GuitarNoteAnimColors[note2DType];
                Body.color = Theme.GuitarNoteColors[note2DType];
            }
        }

        Head.color = Color.white;
        Open_HOPO.sprite = null;
    }
    public virtual void PlaceNoteAlt(Vector3 notePos, int note2DType, Note trackDetails, bool starNote, bool isDraggingOpenNote)
    {
        transform.localPosition = notePos;
        if (trackDetails.FretMask == 64 || (BaseMenu.unrealNotes && UnityEngine.Random.Range(0, 40) == 10))
        {
            ChangeToUnreal(trackDetails, starNote);
            return;
        }
        ChangeToRealisticNote2(note2DType, trackDetails, starNote);
    }

    private void ChangeToRealisticNote(int note2DType, Note trackDetails, bool starNote)
    {
        Head.sortingOrder = 0;
        Anim.sortingOrder = -1;
        Body.sortingOrder = -2;

        if (trackDetails.HasStarPower)
        {
            if (trackDetails.IsHopo)
            {
                Head.sprite = HeadChordSprite;
            }
            else if (trackDetails.IsTap)
            {
                Head.sprite = UseAlternateHead ? HeadHopoSprite : HeadPlainSprite;
            }
            else
            {
                Head.sprite = HeadPlainSprite;
            }

            Body.sprite = trackDetails.IsTap ? HopoBodyFrames[NoteAnimator.currentFrame] : BodyFrames[NoteAnimator.currentFrame];
            Anim.sprite = HopoAnimFrames[NoteAnimator.currentFrame];
            if (starNote)
            {
                Anim.color = Theme.GuitarNoteAnimSpPhraseActive;
                Body.color = Theme.GuitarNoteSpPhraseActive;
            }
            else
            {
                Anim.color = Theme.GuitarNoteAnimSpPhrase;
                Body.color = Theme.GuitarNoteColors[note2DType];
            }
        }
        else
        {
            Head.color = Color.white;
            if (trackDetails.IsTap)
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
                Head.sprite = trackDetails.IsHopo ? HeadSpecialSprite : HeadDefaultSprite;
            }

            if (starNote)
            {
                Anim.color = Theme.GuitarNoteAnimSpActive;
                Body.color = Theme.GuitarNoteSpActive;
            }
            else
            {
                Anim.color = Theme.GuitarNoteAnimColors[note2DType];
                Body.color = Theme.GuitarNoteColors[note2DType];
            }
        }
        Head.color = Color.white;
        Open_HOPO.sprite = null;
    }
    public ColorPalette GetCurrentTheme()
    {
        return _noteSprite;
    }

    public void SetCurrentTheme(ColorPalette settings)
    {
        _noteSprite = settings;
    }

    public ColorPalette Theme
    {
        get { return _noteSprite; }
        set { _noteSprite = value; }
    }

    public void SetOffsetValue(Vector3 position)
    {
        _3DPos = position;
    }

    public Vector3 PositionOffset
    {
        get { return _3DPos; }
        set { _3DPos = value; }
    }

    private void ChangeToUnreal(Note trackDetails, bool starNote)
    {
        Body.sprite = BodyOpenSprite;
        Body.color = Color.white;

        Head.sprite = HeadOpenSprite;
        Head.color = Theme.guitarNoteOpen;

        Anim.sprite = OpenAnimFrames[NoteAnimator.currentFrame];
        Body.sortingOrder = -3;
        Head.sortingOrder = -2;
        Anim.sortingOrder = -1;

        Open_HOPO.sortingOrder = 0;
        if (trackDetails.HasStarPower)
        {
            Anim.sprite = SustainAnimFrames[NoteAnimator.currentFrame];
            Body.color = Theme.GuitarNoteSpPhrase;
            Anim.color = Theme.GuitarNoteSpPhrase;
        }
        else
        {
            Anim.sprite = OpenAnimFrames[NoteAnimator.currentFrame];
            Body.color = Color.white;
            Anim.color = Theme.GuitarNoteAnimOpen;
        }

        Open_HOPO.sprite = trackDetails.IsTapOrHopo ? HopoMarkerSprite : null;

        if (starNote)
        {
            Head.color = Theme.GuitarNoteSpActive;
        }

    }

    public void SetOffsetAlt(Vector3 position)
    {
        _3DPos = position;
    }
}
