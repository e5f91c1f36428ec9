using UnityEngine;

// One striker of a neck's strikeline: pressed while its fret is held, raised by a hit (held up while the hit note's
// sustain is played), coloured from the colour profile. The instrument strikers derive from it.
public class BaseFretAnimator : MonoBehaviour
{
    public ColorPalette colorInfo;

    public int fretIndex;

    // Held raised: a sustain is played on this fret.
    protected bool ˁʸʶʶʿʿʽʿʴʶˀ;

    // Pressed: the fret is held.
    protected bool ʶʿʲʿʹʼʽʶʵʴʾ;

    // The neck's names: a sustain holds the striker up, and the fret is held.
    public bool IsAnchored
    {
        get { return ˁʸʶʶʿʿʽʿʴʶˀ; }
        set { ˁʸʶʶʿʿʽʿʴʶˀ = value; }
    }

    public bool IsPlaying => ʶʿʲʿʹʼʽʶʵʴʾ;

    public void KeepPlaying() => SetActive();

    public void QuickFadeOut() => SetInactive();

    // A hit raises the striker: held up for a sustain, in the flat (open note) colour or the fret's.
    public void PlayAnimState(bool hold, bool flat) => SetAnimationState(hold, flat);

    public void EnableSustainFlames(bool hold, bool flat) => SetAnimationState(hold, flat);

    // The drum neck's bounce of a pad: let go, then hit.
    public void StopAllAnimations() => SetInactive();

    public void PlayHitAnimaton() => SetAnimationState(false, false);

    public virtual void SetAnimationState(bool hold, bool flat)
    {
        ˁʸʶʶʿʿʽʿʴʶˀ = hold;
    }

    public virtual void SetActive()
    {
        ʶʿʲʿʹʼʽʶʵʴʾ = true;
    }

    public virtual void SetInactive()
    {
        ʶʿʲʿʹʼʽʶʵʴʾ = false;
    }

    public virtual void OnNoteHit(bool pressed, bool hit) { }

    public virtual void ResetFretFrame() { }

    public virtual void ClearFretSprites() { }

    public virtual void ApplyFlutterPosition() { }

    public virtual void StopAnimator() { }

    public virtual void DisableAnimator() { }

    public virtual void EnableAnimator() { }

    public virtual void CheckRecoilUp() { }

    public virtual void CheckRecoilMid() { }

    protected virtual void RefreshFretColors2() { }

    protected virtual void HideFretRings() { }
}
