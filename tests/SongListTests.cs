/*
 * Builds a song list the way the scene holds it, with a canvas, a content object and a row prefab
 * of scrolling title and artist texts, then checks what the list hands to the song select screen.
 * BuildList wires a SongListAdder and lets Initialize fill the content. It then stacks and hides
 * the rows by hand and only afterwards calls RefreshPanelsD, so the screen sees twelve active rows
 * out of fifteen. The second test drives four of the handed-over scrollers frame by frame and
 * records their x positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SongListTests
{
    /// <summary>
    /// At 18 units a character this 46-character title is 828 wide, and 828 - 40 - 400 leaves 388
    /// units of overflow for the scroll test to trace.
    /// </summary>
    private const string LongText = "Through the Fire and Flames (Extended Edition)";

    // The inspector's part: a private [SerializeField] field.
    private static void SetSerialized(object target, string field, object value)
    {
        // GetField with these flags finds only fields declared on the runtime type itself, so a
        // private field inherited from a base class, or a misspelled name, gives null and SetValue
        // then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        // Every child gets a RectTransform so callers can cast its transform; SetParent with false
        // keeps local values, so positions set later are relative to the parent.
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform, false);
        foreach (Type type in components)
        {
            child.AddComponent(type);
        }
        return child;
    }

    private static void Scroller(GameObject prefab, string name, float x, bool alignToRight)
    {
        ScrollingText scroller = Child(prefab, name, typeof(ScrollingText)).GetComponent<ScrollingText>();
        ((RectTransform)scroller.transform).anchoredPosition = new Vector2(x, 0f);
        ((RectTransform)scroller.transform).sizeDelta = new Vector2(400f, 40f);
        // Speed of 100 units a second and a one-second wait give the timings the scroll test
        // traces; the 400 width set above is the row width in its overflow sum.
        SetSerialized(scroller, "scrollSpeed", 100f);
        SetSerialized(scroller, "waitTime", 1f);
        // The artist scroller is the right-aligned one, which the scroll test expects to move to
        // the right of its start rather than the left.
        SetSerialized(scroller, "alignToRight", alignToRight);
        SetSerialized(scroller, "autoScroll", true);
    }

    // The song list as the scene holds it: a canvas, the list's content and a row prefab; rows stacked 100 apart as
    // the content's layout group would place them, the last three rows hidden.
    private static SongListAdder BuildList()
    {
        Engine.Reset();
        // Adding a CanvasScaler also brings its required Canvas, which mainCanvas is set to below;
        // the 1920 by 1080 reference resolution sits on the scaler.
        GameObject canvas = new GameObject("Canvas", typeof(CanvasScaler));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920f, 1080f);
        GameObject content = Child(canvas, "Content");
        ((RectTransform)content.transform).sizeDelta = new Vector2(600f, 0f);
        GameObject prefab = Engine.Prefab("Item");
        // A row's minimum height of 100 matches the 100-unit spacing the rows are given after
        // Initialize.
        prefab.AddComponent<LayoutElement>().minHeight = 100f;
        prefab.AddComponent<Image>();
        prefab.AddComponent<SongSelectPanel>();
        Scroller(prefab, "Title", -50f, false);
        Scroller(prefab, "Artist", 100f, true);
        Child(prefab, "Charter", typeof(TextMeshProUGUI));
        Child(prefab, "Length", typeof(TextMeshProUGUI));
        foreach (string name in new[] { "Mask", "Icon", "Badge" })
        {
            Child(prefab, name, typeof(Image));
        }

        // The adder needs its prefab, container, content rect, screen and canvas assigned before
        // Initialize, which builds the rows under the content; the first test asserts fifteen of
        // them.
        SongListAdder adder = new GameObject("Song List").AddComponent<SongListAdder>();
        adder.ItemPrefab = prefab;
        adder.ListContainer = content;
        adder.ContentRect = (RectTransform)content.transform;
        adder.SongSelectScreen = new GameObject("Song Select").AddComponent<SongSelect>();
        SetSerialized(adder, "mainCanvas", canvas.GetComponent<Canvas>());
        adder.Initialize();
        // Nothing here runs a layout pass, so each row is placed 100 below the previous one (row 3
        // at y -300) and rows 12 to 14 are switched off before RefreshPanelsD reads them.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            ((RectTransform)content.transform.GetChild(i)).anchoredPosition = new Vector2(0f, -100f * i);
            content.transform.GetChild(i).gameObject.SetActive(i < 12);
        }
        adder.RefreshPanelsD();
        return adder;
    }

    [Fact]
    public void RefreshPanelsHandsTheActiveRowsWidgetsToSongSelect()
    {
        SongListAdder adder = BuildList();
        SongSelect screen = adder.SongSelectScreen;

        // Fifteen rows exist but only the twelve active ones reach the screen's arrays, in child
        // order, each widget taken from the child named for it.
        Assert.Equal(15, adder.ListContainer.transform.childCount);
        Assert.Equal(12, screen.songPanels.Length);
        for (int i = 0; i < 12; i++)
        {
            Transform row = adder.ListContainer.transform.GetChild(i);
            Assert.Same(row.GetComponent<SongSelectPanel>(), screen.songPanels[i]);
            Assert.Same(row.GetComponent<Image>(), screen.panelImages[i]);
            Assert.Same(row.Find("Title").GetComponent<TextMeshProUGUI>(), screen.titleTexts[i]);
            Assert.Same(row.Find("Title").GetComponent<ScrollingText>(), screen.titleScrollers[i]);
            Assert.Same(row.Find("Artist").GetComponent<TextMeshProUGUI>(), screen.artistTexts[i]);
            Assert.Same(row.Find("Artist").GetComponent<ScrollingText>(), screen.artistScrollers[i]);
            Assert.Same(row.Find("Charter").GetComponent<TextMeshProUGUI>(), screen.thirdTexts[i]);
            Assert.Same(row.Find("Length").GetComponent<TextMeshProUGUI>(), screen.fourthTexts[i]);
            Assert.Same(row.Find("Icon").GetComponent<Image>(), screen.secondImages[i]);
            Assert.Same(row.Find("Badge").GetComponent<Image>(), screen.thirdImages[i]);
        }
        // The content keeps the 600 width it was given; the test expects its height as 1111 after
        // the refresh.
        Assert.Equal(new Vector2(600f, 1111f), adder.ContentRect.sizeDelta);
    }

    [Fact]
    public void LongTitlesScrollWithinTheirLimitsAndShortOnesStay()
    {
        SongSelect screen = BuildList().SongSelectScreen;
        // Two title and two artist scrollers from the first two rows; only the first of each gets
        // the long title.
        ScrollingText[] scrollers = { screen.titleScrollers[0], screen.titleScrollers[1], screen.artistScrollers[0], screen.artistScrollers[1] };
        scrollers[0].SetTextAndRestart(LongText);
        scrollers[1].SetTextAndRestart("Short");
        scrollers[2].SetTextAndRestart(LongText);
        // A 70-character run set through SetTextWide is checked only for never going left of its
        // start at 100.
        scrollers[3].SetTextWide(new string('a', 70));
        List<float>[] xs = { new List<float>(), new List<float>(), new List<float>(), new List<float>() };
        // 390 frames of 1/60 s cover 6.5 s: a one-second wait, 3.88 s to cross 388 units at 100 a
        // second, then the second wait.
        for (int frame = 0; frame < 390; frame++)
        {
            Engine.Frame(1f / 60f);
            for (int i = 0; i < 4; i++)
            {
                xs[i].Add(((RectTransform)scrollers[i].transform).anchoredPosition.x);
            }
        }

        // The stand-in measures 18 units a character; ScrollingText takes 40 off; the rows are 400 wide.
        float overflow = LongText.Length * 18f - 40f - 400f;
        // The left-aligned title starts at -50, reaches -50 - 388 = -438, and is expected back at
        // -50 on the last frame; the short title never moves at all.
        Assert.Equal(-50f, xs[0].Max());
        Assert.Equal(-50f - overflow, xs[0].Min(), 3);
        Assert.Equal(-50f, xs[0].Last());
        Assert.All(xs[1], x => Assert.Equal(-50f, x));
        // The right-aligned artist runs the other way, from 100 up to 488, and is still at 488 on
        // the last frame.
        Assert.Equal(100f + overflow, xs[2].Max(), 3);
        Assert.Equal(100f, xs[2].Min(), 3);
        Assert.Equal(100f + overflow, xs[2].Last(), 3);
        Assert.Equal(100f, xs[3].Min(), 3);
    }
}
