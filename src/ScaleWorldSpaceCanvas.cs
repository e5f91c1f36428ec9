/*
 * Fits a root world-space canvas to the camera's view at a fixed distance, as if it were covering
 * the screen. Each LateUpdate takes control of the RectTransform through the tracker and
 * recomputes its size, scale, pivot and position from the screen size, or from Camera.main's
 * target texture when one is set. The scale factor and reference pixels per unit are cached so
 * unchanged values are not written again, and OnDisable resets them to 1 and 100.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
[RequireComponent(typeof(Canvas))]
[DisallowMultipleComponent]
public class ScaleWorldSpaceCanvas : UIBehaviour{
    private Canvas canvas;

    private UnityEngine.Object driver;

    private DrivenRectTransformTracker tracker;

    private RectTransform cachedRectTransform;

    public Camera worldCamera;

    public float referenceDistance = 100f;

    public Vector2 referenceResolution = new Vector2(1920f, 1080f);

    public int pixelsPerUnit = 100;

    [NonSerialized]
    private float prevScaleFactor = 1f;

    [NonSerialized]
    private float prevReferencePixelsPerUnit = 100f;

    protected virtual void DriveForRenderMode2()
    {
        driver = this;
        // Only a root canvas is driven; a null canvas (before OnEnable has run) or a nested canvas
        // leaves the transform untouched.
        if (!(canvas == null) && canvas.isRootCanvas)
        {
            if (canvas.renderMode != RenderMode.WorldSpace)
            {
                // Clearing the tracker hands the RectTransform back to manual editing once the
                // canvas leaves world space.
                tracker.Clear();
                return;
            }
            tracker.Add(driver, base.transform as RectTransform, DrivenTransformProperties.All);
            ApplyCenteredScale();
        }
    }

    protected void SetReferencePixelsFromScale(float referencePixelsPerUnit)
    {
        if (!(referencePixelsPerUnit == prevReferencePixelsPerUnit))
        {
            canvas.referencePixelsPerUnit = referencePixelsPerUnit;
            prevReferencePixelsPerUnit = referencePixelsPerUnit;
        }
    }

    protected virtual void LateUpdate()
    {
        DriveForRenderMode2();
    }

    protected override void OnDisable()
    {
        SetScaleFactor(1f);
        SetReferencePixelsFromScale(100f);
        base.OnDisable();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        cachedRectTransform = GetComponent<RectTransform>();
        canvas = GetComponent<Canvas>();
    }

    protected virtual void ApplyCenteredScale()
    {
        Vector2 screenSize = new Vector2(Screen.width, Screen.height);
        if (Camera.main.targetTexture != null)
        {
            screenSize = new Vector2(Camera.main.targetTexture.width, Camera.main.targetTexture.height);
        }
        // Fits the reference resolution inside the screen: 2560x1080 against 1920x1080 gives
        // min(1.33, 1) = 1.
        SetScaleFactor(Mathf.Min(screenSize.x / referenceResolution.x, screenSize.y / referenceResolution.y));

        SetReferencePixelsFromScale(pixelsPerUnit);
        float screenAspect = screenSize.x / screenSize.y;
        float referenceAspect = referenceResolution.x / referenceResolution.y;
        // A wider screen keeps the reference height, so 2560x1080 gives sizeDelta (2560, 1080); a
        // narrower screen keeps the reference width and grows the height.
        if (screenAspect > referenceAspect)
        {
            cachedRectTransform.sizeDelta = new Vector2(referenceResolution.y * screenAspect, referenceResolution.y);
        }
        else
        {
            cachedRectTransform.sizeDelta = new Vector2(referenceResolution.x, referenceResolution.x * (1f / screenAspect));
        }
        // Visible height at referenceDistance: a 60 degree field of view at 100 gives
        // 2*100*tan(30°) ≈ 115.5, so the local scale becomes 115.5/1080 ≈ 0.107.
        float worldHeight = 2f * referenceDistance * Mathf.Tan(worldCamera.fieldOfView * 0.5f * ((float)Math.PI / 180f));
        cachedRectTransform.localScale = Vector3.one * (worldHeight / cachedRectTransform.sizeDelta.y);
        cachedRectTransform.pivot = new Vector2(0.5f, 0.5f);
        cachedRectTransform.localPosition = Vector3.forward * referenceDistance;
    }

    protected void SetScaleFactor(float scaleFactor)
    {
        if (!(scaleFactor == prevScaleFactor))
        {
            // Values below float.Epsilon, including zero and negatives, fall back to 1, and the
            // value actually applied is cached.
            canvas.scaleFactor = ((!(scaleFactor < float.Epsilon)) ? scaleFactor : 1f);
            prevScaleFactor = canvas.scaleFactor;
        }
    }
}
