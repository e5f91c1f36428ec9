/*
 * Drives the game's UI and animation components through fixed frame steps and checks the
 * transforms, colours and values they produce. Add builds a component on an inactive object, runs
 * the setup, then activates it, so inspector fields are in place when it wakes. Rect makes bare
 * RectTransforms, and SetSerialized writes private fields. Tests that change shared state put it
 * back, Screen size in a finally block and the settings file in Dispose of its own class, which
 * gives each test a fresh folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests
{
    /// <summary>
    /// One frame at 60 frames a second.
    /// </summary>
    private const float Step = 1f / 60f;

    // The inspector's part: a private [SerializeField] field.
    internal static void SetSerialized(object target, string field, object value)
    {
        // Only fields declared on the object's own type are found; a missing name gives null and
        // SetValue then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    // A component whose inspector fields are set before it wakes, as a loading scene does it.
    internal static T Add<T>(GameObject go, Action<T> setup) where T : Component
    {
        // Unity runs Awake and OnEnable only when the object becomes active, so starting inactive
        // lets the setup land before either runs.
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        return component;
    }

    internal static RectTransform Rect(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // A null parent leaves the object at the root; false keeps its local values.
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    private static Keyframe Key(float time, float value)
    {
        // Tangents of 1 on both keys make a curve from (0, 0) to (1, 1) a straight line, so the
        // tweens below are linear.
        return new Keyframe { time = time, value = value, inTangent = 1f, outTangent = 1f };
    }

    [Fact]
    public void ScrollBarHandleShrinksWithTheListAndMovesDownItsTrack()
    {
        Engine.Reset();
        RectTransform handle = Rect("Handle");
        // A y scale of 100 is the full track height; the handle's size is read from this scale.
        handle.localScale = new Vector3(1f, 100f, 1f);
        ScrollBar bar = handle.gameObject.AddComponent<ScrollBar>();
        bar.minScale = 10f;
        bar.scaleStep = 5f;

        // A 100-unit track around y 0: four items leave an 80-unit handle, and each index moves it 5 units down.
        bar.ScrollHalfStep(4, 0);
        // 100 - 4 × 5 = 80, and (100 - 80) / 2 = 10 puts index 0 at the top of the track.
        Assert.Equal(80f, handle.localScale.y);
        Assert.Equal(10f, handle.anchoredPosition.y);
        bar.ScrollHalfStep(4, 2);
        Assert.Equal(0f, handle.anchoredPosition.y);
        bar.ScrollHalfStep(4, 4);
        Assert.Equal(-10f, handle.anchoredPosition.y);

        // 50 items would give 100 - 250, below the minimum of 10, so the scale stops at 10 and
        // index 0 sits at (100 - 10) / 2 = 45.
        bar.ScrollHalfStep(50, 0);
        Assert.Equal(10f, handle.localScale.y);
        Assert.Equal(45f, handle.anchoredPosition.y);
    }

    [Fact]
    public void ScrollingRectPingPongsContentWiderThanItself()
    {
        Engine.Reset();
        RectTransform view = Rect("View");
        view.sizeDelta = new Vector2(200f, 40f);
        RectTransform content = Rect("Content", view);
        content.sizeDelta = new Vector2(400f, 40f);
        content.anchoredPosition = new Vector2(0f, 5f);
        Add<ScrollingRect>(view.gameObject, s =>
        {
            SetSerialized(s, "contentRect", content);
            SetSerialized(s, "scrollSpeed", 100f);
            SetSerialized(s, "waitTime", 1f);
        });

        // The first second is the wait, so the content hasn't moved yet.
        Engine.Frames(60, Step);
        Assert.Equal(0f, content.anchoredPosition.x);
        List<float> xs = new List<float>();
        for (int frame = 0; frame < 600; frame++)
        {
            Engine.Frame(Step);
            xs.Add(content.anchoredPosition.x);
        }

        // It may move past each limit by one frame's step (100 / 60).
        float limit = (400f - (200f - 15f)) / 2f;
        // With a 200-wide view and a 15-unit margin the limit is (400 - 185) / 2 = 107.5 on either
        // side of the centre.
        Assert.InRange(xs.Min(), -limit - 1.7f, -limit);
        Assert.InRange(xs.Max(), limit, limit + 1.7f);
        // After it first reaches the right limit, some later position is back at or left of 0, so
        // it turned round.
        Assert.Contains(xs.SkipWhile(x => x < limit).ToList(), x => x <= 0f);
        // Only x is driven; the y of 5 set before is untouched.
        Assert.Equal(5f, content.anchoredPosition.y);
    }

    [Fact]
    public void SpriteFontShowsDigitsWithBlankLeadingZerosAndSeparators()
    {
        TestWorld.Start();
        // Eleven sprites: digits 0 to 9 at their own index, and index 10 for the separator, as the
        // last assertion shows.
        Sprite[] sprites = Enumerable.Range(0, 11).Select(i => new Sprite()).ToArray();
        SpriteRenderer[] characters = Enumerable.Range(0, 8).Select(i => new GameObject("Digit " + i).AddComponent<SpriteRenderer>()).ToArray();
        SpriteFont font = Add<SpriteFont>(new GameObject("Score"), f =>
        {
            f.characters = characters;
            f.sprites = sprites;
            f.maxValue = 999999;
        });
        Engine.Frame(Step);
        // After the first frame a value of 0 shows a single 0 in the first character and leaves
        // the rest blank.
        Assert.Same(sprites[0], characters[0].sprite);
        Assert.Null(characters[1].sprite);

        font.SetValueMod10(1234);
        // Characters run from the lowest digit: 1234 fills 4, 3, 2, 1 and leaves four blanks
        // instead of zeros.
        Assert.Equal(new[] { sprites[4], sprites[3], sprites[2], sprites[1], null, null, null, null }, characters.Select(c => c.sprite));

        font.showSpecialSymbols = true;
        // 12345678 is above maxValue and is expected as 999999 with a separator after three
        // digits: 9, 9, 9, separator, 9, 9, 9, then a blank.
        font.SetValueMod10(12345678);
        Assert.Equal(new[] { sprites[9], sprites[9], sprites[9], sprites[10], sprites[9], sprites[9], sprites[9], null }, characters.Select(c => c.sprite));
    }

    [Fact]
    public void TransitionHidesAndShowsItsTargetsOneAfterAnother()
    {
        Engine.Reset();
        RectTransform[] targets = { Rect("First"), Rect("Second") };
        targets[1].anchoredPosition = new Vector2(0f, -50f);
        CanvasRenderer[] renderers = targets.Select(t => t.gameObject.AddComponent<CanvasRenderer>()).ToArray();
        Transition transition = Add<Transition>(new GameObject("Panel"), t =>
        {
            // Targets take the offsets on top of their own positions, so the second keeps its y of
            // -50 both hidden and shown.
            t.Targets = targets.Cast<Transform>().ToList();
            t.ShownOffset = Vector3.zero;
            t.HiddenOffset = new Vector3(-300f, 0f, 0f);
            t.PositionCurve = new AnimationCurve { keys = new[] { Key(0f, 0f), Key(1f, 1f) } };
            t.AlphaCurve = new AnimationCurve { keys = new[] { Key(0f, 0f), Key(1f, 1f) } };
            t.Speed = 2f;
        });

        // Hiding starts with the last target; the first follows a stagger (0.25 s) later.
        transition.ToggleStaggered(false);
        Engine.Frames(15, Step);
        // After 0.25 s the last target, which started first, is both dimmer and further left.
        Assert.True(renderers[1].GetAlpha() < renderers[0].GetAlpha());
        Assert.True(targets[1].anchoredPosition.x < targets[0].anchoredPosition.x);
        // By 75 frames (1.25 s) both targets have finished, the staggered one included.
        Engine.Frames(60, Step);
        Assert.Equal(new Vector2(-300f, 0f), targets[0].anchoredPosition);
        Assert.Equal(new Vector2(-300f, -50f), targets[1].anchoredPosition);
        Assert.All(renderers, r => Assert.Equal(0f, r.GetAlpha()));

        transition.gameObject.SetActive(false);
        transition.gameObject.SetActive(true);
        transition.ToggleStaggered(true);
        Engine.Frames(15, Step);
        // Showing runs the other way: the first target leads.
        Assert.True(renderers[0].GetAlpha() > renderers[1].GetAlpha());
        Engine.Frames(60, Step);
        Assert.Equal(new Vector2(0f, 0f), targets[0].anchoredPosition);
        Assert.Equal(new Vector2(0f, -50f), targets[1].anchoredPosition);
        Assert.All(renderers, r => Assert.Equal(1f, r.GetAlpha()));
    }

    [Fact]
    public void WorldSpaceCanvasFillsTheCameraViewAtTheReferenceResolution()
    {
        Engine.Reset();
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.tag = "MainCamera";
        // A 960 by 540 target is half the 1920 by 1080 reference, and scaleFactor is expected as
        // 0.5.
        camera.targetTexture = new RenderTexture(960, 540, 24);
        GameObject go = new GameObject("Canvas", typeof(RectTransform));
        Canvas canvas = go.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        ScaleWorldSpaceCanvas scaler = go.AddComponent<ScaleWorldSpaceCanvas>();
        scaler.worldCamera = camera;
        scaler.pixelsPerUnit = 50;
        Engine.Frame(Step);

        // 100 units ahead, a 60-degree view is 2 * 100 * tan(30) high, and the canvas is 1080 units high.
        RectTransform rect = (RectTransform)go.transform;
        Assert.Equal(0.5f, canvas.scaleFactor);
        Assert.Equal(50f, canvas.referencePixelsPerUnit);
        Assert.Equal(1920f, rect.sizeDelta.x);
        Assert.Equal(1080f, rect.sizeDelta.y, 3);
        // 2 × 100 × tan 30° ≈ 115.47 units spread over 1080 canvas units gives a y scale of about
        // 0.1069.
        Assert.Equal(200f * Math.Tan(Math.PI / 6) / 1080f, rect.localScale.y, 5);
        Assert.Equal(new Vector3(0f, 0f, 100f), rect.localPosition);

        // The factor follows the height: 1080 / 1080 = 1 even though 2560 is wider than 1920, and
        // the canvas widens to 2560 to fill the view.
        camera.targetTexture = new RenderTexture(2560, 1080, 24);
        Engine.Frame(Step);
        Assert.Equal(1f, canvas.scaleFactor);
        Assert.Equal(2560f, rect.sizeDelta.x, 3);

        scaler.enabled = false;
        // Disabling the scaler puts referencePixelsPerUnit back to 100.
        Assert.Equal(100f, canvas.referencePixelsPerUnit);
    }

    [Fact]
    public void SoftMaskableRemovesItself()
    {
        Engine.Reset();
        GameObject go = new GameObject("Mask");
        go.AddComponent<SoftMaskable>();
        Engine.Frame(Step);
        // After one frame the component has removed itself from the object.
        Assert.Null(go.GetComponent<SoftMaskable>());
    }

    [Fact]
    public void DesaturateSpriteSetsTheSaturationOnItsRenderer()
    {
        Engine.Reset();
        DesaturateSprite desaturate = new GameObject("Sprite").AddComponent<DesaturateSprite>();
        // The value is read back from the SpriteRenderer's property block under _OutputSaturation.
        desaturate.SetShaderValue1(0.25f);
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        desaturate.GetComponent<SpriteRenderer>().GetPropertyBlock(block);
        Assert.Equal(0.25f, block.GetFloat(Shader.PropertyToID("_OutputSaturation")));
    }

    [Fact]
    public void ImageFaderFadesTheAlphaOverItsDuration()
    {
        Engine.Reset();
        ImageFader fader = new GameObject("Fader").AddComponent<ImageFader>();
        fader.targetImage = fader.gameObject.AddComponent<Image>();
        fader.baseColor = new Color(1f, 0.5f, 0f, 0.8f);
        // From 0 to 1 over 0.5 s; UpdateFade is called by hand after each frame.
        fader.StartFade(0f, 1f, 0.5f);
        for (int frame = 0; frame < 15; frame++)
        {
            Engine.Frame(Step);
            fader.UpdateFade();
        }
        // 15 frames are 0.25 s, half the duration, so alpha is 0.5; the image keeps the base
        // colour's RGB with that alpha.
        Assert.Equal(0.5f, fader.Alpha, 4);
        Assert.Equal(new Color(1f, 0.5f, 0f, fader.Alpha), fader.targetImage.color);
        for (int frame = 0; frame < 30; frame++)
        {
            Engine.Frame(Step);
            fader.UpdateFade();
        }
        // After 45 frames, 0.75 s, alpha holds at 1, while BaseAlpha stays at the base colour's
        // 0.8.
        Assert.Equal(1f, fader.Alpha);
        Assert.Equal(0.8f, fader.BaseAlpha);

        fader.ResetFade();
        Assert.Equal(0f, fader.Alpha);
    }

    [Fact]
    public void ExclamationWiggleTurnsGrowsAndBrightensWithTime()
    {
        Engine.Reset();
        GameObject go = new GameObject("Exclamation", typeof(RectTransform));
        ExclamationWiggle wiggle = go.AddComponent<ExclamationWiggle>();
        wiggle.baseColor = new Color(1f, 0f, 0f, 1f);
        Engine.Frames(6, 0.05f);

        // The test recomputes the expected pose from realtimeSinceStartup × 4: 0.45 sin t + 0.65
        // ranges from 0.2 to 1.1, so swell runs from 0.04 to 1.21.
        float time = Time.realtimeSinceStartup * 4f;
        float swell = Mathf.Pow(Mathf.Sin(time) * 0.45f + 0.65f, 2);
        Assert.Equal(1f + swell * 0.15f, go.transform.localScale.x, 5);
        Assert.Equal(Quaternion.Euler(0f, 0f, Mathf.Sin(time * 3.5f) * 20f * swell).z, go.transform.localRotation.z, 5);
        // Color.Lerp clamps its factor to 1, so any swell above 1 gives plain white.
        Assert.Equal(Color.Lerp(wiggle.baseColor, Color.white, swell), go.GetComponent<Image>().color);
    }

    [Fact]
    public void ResizeEEKeepsTheCameraAtSixteenByNine()
    {
        Engine.Reset();
        try
        {
            // Screen size is shared by later tests, so the finally block restores 1920 by 1080.
            Screen.width = 1080;
            Screen.height = 1080;
            Camera camera = new GameObject("Camera").AddComponent<Camera>();
            camera.gameObject.AddComponent<ResizeEE>();
            Engine.Frame(Step);
            // A square 1080 screen at 16:9 shows a band 1080 × 9/16 = 607.5 high, 0.5625 of the
            // screen, starting at (1 - 0.5625) / 2 = 0.21875.
            Assert.Equal(0.21875f, camera.rect.y, 5);
            Assert.Equal(0.5625f, camera.rect.height, 5);
            Assert.Equal(1f, camera.rect.width);

            Screen.width = 2560;
            Engine.Frame(Step);
            // At 2560 by 1080 the 16:9 width is 1920, 0.75 of the screen, leaving 0.125 each side
            // and no vertical offset.
            Assert.Equal(0.125f, camera.rect.x, 5);
            Assert.Equal(0.75f, camera.rect.width, 5);
            Assert.Equal(0f, camera.rect.y);
        }
        finally
        {
            Screen.width = 1920;
            Screen.height = 1080;
        }
    }

    [Fact]
    public void VertexColorsFadeTheLastFifthOfTheMesh()
    {
        Engine.Reset();
        // Fifty vertices; the fade is checked at its two ends, 0.88 at index 42 and 0.04 at index
        // 49, with every earlier vertex white.
        Mesh mesh = new Mesh { vertices = new Vector3[50] };
        GameObject go = new GameObject("Menu Mesh");
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        go.AddComponent<VertexColors>();
        Engine.Frame(Step);

        Assert.All(mesh.colors.Take(42), c => Assert.Equal(Color.white, c));
        Assert.Equal(0.88f, mesh.colors[42].a, 5);
        Assert.Equal(0.04f, mesh.colors[49].a, 5);
    }

    [Fact]
    public void CameraShakeMovesOutAndBackLookingAhead()
    {
        Engine.Reset();
        Transform camera = new GameObject("Camera").transform;
        camera.localPosition = new Vector3(0f, 2f, -5f);
        camera.localRotation = Quaternion.Euler(10f, 20f, 0f);
        Vector3 forward = camera.forward;
        // The point 16 units along the starting forward is the one the camera is checked to keep
        // facing.
        Vector3 lookTarget = camera.position + forward * 16f;
        CameraShake shake = camera.gameObject.AddComponent<CameraShake>();
        Engine.Frame(Step);

        // It keeps looking at the point 16 units ahead of where it started.
        shake.ShakeAt(new Vector3(0.5f, 0f, 0f), 3f);
        Engine.Frames(6, Step);
        // After 6 frames (0.1 s) of a 0.5 shake along x the camera is expected at x 0.3.
        Assert.Equal(0.3f, camera.localPosition.x, 4);
        Vector3 ahead = lookTarget - camera.position;
        float length = Vector3.Distance(ahead, Vector3.zero);
        // Forward is compared with the unit vector toward the look point, one component at a time.
        Assert.Equal(ahead.x / length, camera.forward.x, 4);
        Assert.Equal(ahead.y / length, camera.forward.y, 4);
        Assert.Equal(ahead.z / length, camera.forward.z, 4);

        Engine.Frames(60, Step);
        // Another 60 frames put it back at its start and its original forward.
        Assert.Equal(new Vector3(0f, 2f, -5f), camera.localPosition);
        Assert.Equal(forward.y, camera.forward.y, 4);
        Assert.Equal(forward.x, camera.forward.x, 4);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void LyricAnimatorTweensAndScalesFromTheMidpointToTheEnd(int tick)
    {
        // The InlineData index picks which of the three tick methods drives the animator; all
        // three must give the same result.
        Action<LyricAnimator> step = new Action<LyricAnimator>[] { a => a.TickAndReset(), a => a.TickHoldPreset(), a => a.TickLongHoldPreset() }[tick];
        Engine.Reset();
        GameObject go = new GameObject("Lyric", typeof(RectTransform));
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        LyricAnimator animator = Add<LyricAnimator>(go, a => SetSerialized(a, "textElement", text));
        animator.SetDuration(1f);
        animator.SetScaleTween(0.25f, 1f, 2f);
        animator.SetAlphaTween(0f, 1f);
        animator.SetPositionTween(Vector2.zero, new Vector2(100f, 0f));

        // A quarter in, the scale starts to grow; it reaches its target at the end, halfway there at 0.625 s.
        for (int frame = 0; frame < 5; frame++)
        {
            // 5 frames of 0.125 s reach 0.625 s: alpha 0.625 and x 62.5 are linear over the
            // one-second duration, and the scale of 1.5 is halfway from 1 to 2.
            Engine.Frame(0.125f);
            step(animator);
        }
        Assert.Equal(1.5f, text.rectTransform.localScale.x, 5);
        Assert.Equal(0.625f, text.alpha, 5);
        Assert.Equal(62.5f, text.rectTransform.anchoredPosition.x, 4);
        for (int frame = 0; frame < 5; frame++)
        {
            Engine.Frame(0.125f);
            step(animator);
        }
        // At 1.25 s, past the duration, every tween holds at its end value.
        Assert.Equal(2f, text.rectTransform.localScale.x);
        Assert.Equal(1f, text.alpha);
        Assert.Equal(new Vector2(100f, 0f), text.rectTransform.anchoredPosition);

        // Resetting puts back the original scale of 1 and position 0.
        animator.ResetAndRestoreOriginal();
        Assert.Equal(1f, text.rectTransform.localScale.x);
        Assert.Equal(Vector2.zero, text.rectTransform.anchoredPosition);
    }
}

// The camera-shake setting comes from the settings file, whose registry and folder are process-wide.
[Collection("Settings file")]
public class CameraShakeSettingTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own random folder.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public CameraShakeSettingTests()
    {
        Directory.CreateDirectory(folder);
        // The test's settings.ini is written into this folder, which PROGRAM_DATA names.
        Environment.SetEnvironmentVariable("PROGRAM_DATA", folder);
    }

    public void Dispose()
    {
        // The loaded setting, the variable and the folder are all undone, so later tests don't see
        // this test's setting.
        SettingsController.cameraShake.Reset();
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void CameraShakeStaysStillWhenTheSettingIsOff()
    {
        // Only camera_shake is set, under [game], and Settings.Load reads it before the camera is
        // built.
        File.WriteAllText(Path.Combine(folder, "settings.ini"), "[game]\ncamera_shake = false\n");
        Settings.Load();
        Engine.Reset();
        Transform camera = new GameObject("Camera").transform;
        CameraShake shake = camera.gameObject.AddComponent<CameraShake>();
        Engine.Frame(1f / 60f);

        shake.ShakeAt(new Vector3(0.5f, 0f, 0f), 3f);
        Engine.Frames(6, 1f / 60f);
        // With shaking off the camera never leaves the origin it was created at.
        Assert.Equal(Vector3.zero, camera.localPosition);
    }
}
