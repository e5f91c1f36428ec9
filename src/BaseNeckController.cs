using System.Collections;
using UnityEngine;

// The neck (highway) of a player; the instrument necks derive from it. The intro slides it up into place.
public class BaseNeckController : MonoBehaviour
{
    public const float IntroLength = 0.5f;

    // The part that slides; the player's own transform if none is set.
    public Transform neck;

    // How far below its place the neck starts.
    public float introDrop = 5f;

    public virtual void PlayIntro()
    {
        StartCoroutine(IntroRoutine(neck != null ? neck : transform));
    }

    // A note hit, with star power or not; flame: in the note's colour (else the accent colour). The instrument necks show it.
    public virtual void PlayHitEffect(Note note, bool starPower, bool flame)
    {
    }

    private IEnumerator IntroRoutine(Transform target)
    {
        Vector3 end = target.localPosition;
        for (float t = 0f; t < IntroLength; t += Time.deltaTime)
        {
            target.localPosition = end - new Vector3(0f, introDrop * (1f - t / IntroLength), 0f);
            yield return null;
        }
        target.localPosition = end;
    }
}
