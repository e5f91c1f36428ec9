using UnityEngine;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// Tweens the position, scale and alpha of one text element. Set the tweens and SetDuration, then
/// call one Tick method per frame. While duration is 0, every Tick does nothing.
/// </summary>
public class LyricAnimator : MonoBehaviour {
    float currentTime; //Current time
    float duration; //Animation duration
    float startAlpha; //Start alpha
    float targetAlpha; //Target alpha

    [SerializeField]
    TextMeshProUGUI textElement;

    RectTransform textRect; //RectTransform of text element

    float startScale; //Start scale
    float targetScale; //Target scale
    float scaleMidpoint; //Midpoint

    Vector2 startPosition; //Start position
    Vector2 targetPosition; //Target position

    bool animatePosition; //Animate Position
    bool animateAlpha; //Animate Alpha
    bool animateScale; //Animate Scale

    Vector3 originalScale;

    Vector2 originalPosition;

    float originalAlpha;

    void UpdateAlpha() {
        // The fraction can pass 1 on the last frame; Mathf.Lerp clamps t to 0..1.
        textElement.alpha = Mathf.Lerp(startAlpha, targetAlpha, currentTime / duration);
    }

    void UpdateScale() {
        // Scale holds at startScale until the time fraction passes scaleMidpoint, then moves
        // linearly over the rest of the duration. With duration 1, midpoint 0.5 and scale 0 to 1,
        // at 0.75s newvalue = 0.5 and the scale is 0.5.
        if (currentTime / duration > scaleMidpoint) {
            float orgvalue = duration * scaleMidpoint;
            float newvalue = (currentTime - orgvalue) / (duration - orgvalue);

            float scale = targetScale - startScale;
            float finalscale = startScale + (scale * newvalue);
            textRect.localScale = new Vector3(finalscale, finalscale, finalscale);
        } else {
            textRect.localScale = new Vector3(startScale, startScale, startScale);
        }
    }

    //Public function that is called externally to reset everything back to default
    public void ResetState() {
        // Clears timing and tween flags but leaves the element where it is. Setting duration to 0
        // is what stops the Tick methods.
        currentTime = 0;
        duration = 0;
        startAlpha = 0;
        startPosition = Vector2.zero;
        targetPosition = Vector2.zero;
        animatePosition = false;
        animateScale = false;
        animateAlpha = false;
    }

    //Sets the variables for animating the position
    public void SetPositionTween(Vector2 from, Vector2 to) {
        // Each tween flag is cleared when an animation finishes, so tweens must be set again
        // before every run.
        startPosition = from;
        targetPosition = to;
        animatePosition = true;
    }

    //Progresses the animation by setting the position/scale/alpha
    //Once it's complete it applies the preset values
    public void TickHoldPreset() {
        // Time accumulates from Time.deltaTime, so duration is in seconds.
        if (duration > 0) {
            currentTime += Time.deltaTime;
            if (animatePosition) {
                UpdatePosition();
            }
            if (animateScale) {
                StepScale();
            }
            if (animateAlpha) {
                StepAlpha();
            }
            // Snaps to the exact targets because the last frame's fraction rarely lands on exactly
            // 1, and scale is not clamped.
            if (currentTime >= duration) {
                if (animatePosition) {
                    textRect.anchoredPosition = targetPosition;
                }
                if (animateScale) {
                    textRect.localScale = new Vector3(targetScale, targetScale, targetScale);
                }
                if (animateAlpha) {
                    textElement.alpha = targetAlpha;
                }
                // ApplyPresetValues clears the same fields as ResetState.
                ApplyPresetValues();
            }
        }
    }

    //Progresses the animation by setting the position/scale/alpha
    //It also disables the animation once it's complete
    public void TickAndReset() {
        // Same as TickHoldPreset except that scale and alpha use UpdateScale and UpdateAlpha.
        if (duration > 0) {
            currentTime += Time.deltaTime;
            if (animatePosition) {
                UpdatePosition();
            }
            if (animateScale) {
                UpdateScale();
            }
            if (animateAlpha) {
                UpdateAlpha();
            }
            if (currentTime >= duration) {
                if (animatePosition) {
                    textRect.anchoredPosition = targetPosition;
                }
                if (animateScale) {
                    textRect.localScale = new Vector3(targetScale, targetScale, targetScale);
                }
                if (animateAlpha) {
                    textElement.alpha = targetAlpha;
                }
                ResetState();
            }
        }
    }

    /// <summary>
    /// Restores the values cached in Awake after stopping any animation.
    /// </summary>
    public void ResetAndRestore() {
        ResetState();
        textRect.localScale = originalScale;
        textRect.anchoredPosition = originalPosition;
        textElement.alpha = originalAlpha;
    }

    //Sets the variables for animating the scale
    public void SetScaleTween(float midpoint, float from, float to) {
        animateScale = true;
        startScale = from;
        targetScale = to;
        scaleMidpoint = midpoint;
    }

    void StepScale() {
        if (currentTime / duration > scaleMidpoint) {
            float orgvalue = duration * scaleMidpoint;
            float newvalue = (currentTime - orgvalue) / (duration - orgvalue);

            float scale = targetScale - startScale;
            float finalscale = startScale + (scale * newvalue);
            textRect.localScale = new Vector3(finalscale, finalscale, finalscale);
        } else {
            textRect.localScale = new Vector3(startScale, startScale, startScale);
        }
    }

    //Sets the variables for animating the alpha
    public void SetAlphaTween(float from, float to) {
        // startAlpha is zeroed by ResetState, so call this again after every reset.
        startAlpha = from;
        targetAlpha = to;
        animateAlpha = true;
    }

    //Progresses the animation by setting the position/scale/alpha
    //It also disables the animation once it's complete
    public void TickLongHoldPreset() {
        if (duration > 0) {
            currentTime += Time.deltaTime;
            if (animatePosition) {
                UpdatePosition();
            }
            if (animateScale) {
                StepScale();
            }
            if (animateAlpha) {
                UpdateAlpha();
            }
            if (currentTime >= duration) {
                if (animatePosition) {
                    textRect.anchoredPosition = targetPosition;
                }
                if (animateScale) {
                    textRect.localScale = new Vector3(targetScale, targetScale, targetScale);
                }
                if (animateAlpha) {
                    textElement.alpha = targetAlpha;
                }
                ResetState();
            }
        }
    }

    void StepAlpha() {
        textElement.alpha = Mathf.Lerp(startAlpha, targetAlpha, currentTime / duration);
    }

    //Sets how long the animation should last for
    public void SetDuration(float newDuration) {
        // Does not reset currentTime; ResetState or ApplyPresetValues does that.
        duration = newDuration;
    }

    /// <summary>
    /// The "original" values are whatever the element had when this component woke.
    /// </summary>
    void CacheOriginalValues() {
        textRect = textElement.rectTransform;

        originalScale = textRect.localScale;

        originalPosition = textRect.anchoredPosition;

        originalAlpha = textElement.alpha;
    }

    void Awake() {
        CacheOriginalValues();
    }

    //Resets the state and restores the original values of the UI element
    public void ResetAndRestoreOriginal() {
        ResetState();
        textRect.localScale = originalScale;
        textRect.anchoredPosition = originalPosition;
        textElement.alpha = originalAlpha;
    }

    //Applies the preset values and restores the original values of the UI element
    public void PresetThenRestore() {
        // Stops any animation, then puts the element back to its cached Awake values.
        ApplyPresetValues();
        textRect.localScale = originalScale;
        textRect.anchoredPosition = originalPosition;
        textElement.alpha = originalAlpha;
    }

    public void ApplyPresetValues() {
        currentTime = 0;
        duration = 0;
        startAlpha = 0;
        startPosition = Vector2.zero;
        targetPosition = Vector2.zero;
        animatePosition = false;
        animateScale = false;
        animateAlpha = false;
    }

    void UpdatePosition() {
        textRect.anchoredPosition = Vector2.Lerp(startPosition, targetPosition, currentTime / duration);
    }
}
