using UnityEngine;

public class BaseFretAnimator : MonoBehaviour
{
    public ColorPalette colorInfo;

    public int fretIndex;

    protected bool isAnchored;

    protected bool isPlaying;

    public bool IsAnchored
    {
        get { return isAnchored; }
        set { isAnchored = value; }
    }

    public bool IsPlaying => isPlaying;

    public virtual void SetAnimationState(bool hold, bool flat)
    {
        isAnchored = hold;
    }

    public virtual void SetActive()
    {
        isPlaying = true;
    }

    public virtual void SetInactive()
    {
        isPlaying = false;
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
