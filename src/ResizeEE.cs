/*
 * Fits the camera viewport to 16:9 with centered black bars, recomputing only when the screen size
 * changes. In builds, it clears the full screen to black before culling so the bars hold no stale
 * pixels.
 */
using UnityEngine;

public class ResizeEE : MonoBehaviour
{
    int lastScreenWidth;
    int lastScreenHeight;

    void OnPreCull()
    {
        if (Application.isEditor) return;
        var oldRect = Camera.main.rect;
        Camera.main.rect = new Rect(0, 0, 1, 1);
        GL.Clear(true, true, Color.black);
        Camera.main.rect = oldRect;
    }

    void Start()
    {
        FitAspect();
    }

    void FitAspect()
    {
        if (Screen.width == lastScreenWidth &&
            Screen.height == lastScreenHeight) return;

        float targetAspect = 16f / 9f;
        // For 1920×1200, 1.6 / 1.778 = 0.9, so height becomes 0.9 and y becomes 0.05, giving bars
        // top and bottom; a scale above 1 gives side bars instead.
        float scale = (float)Screen.width / (float)Screen.height / targetAspect;
        Camera mainCamera = GetComponent<Camera>();
        if (scale < 1f)
        {
            Rect rect = mainCamera.rect;
            rect.width = 1f;
            rect.height = scale;
            rect.x = 0f;
            rect.y = (1f - scale) / 2f;
            mainCamera.rect = rect;
        }
        else
        {
            float screenWidth = 1f / scale;
            Rect rect = mainCamera.rect;
            rect.width = screenWidth;
            rect.height = 1f;
            rect.x = (1f - screenWidth) / 2f;
            rect.y = 0f;
            mainCamera.rect = rect;
        }

        // Cached so later Update calls return early until a resize.
        lastScreenWidth = Screen.width;
        lastScreenHeight = Screen.height;
    }

    void Update()
    {
        FitAspect();
    }
}
