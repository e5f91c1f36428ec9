/*
 * Checks three localized UI text components, each driven by Engine frames. The first two tests
 * clear Localization.Instance and run a few frames to show that nothing is translated without it.
 * They then create a Localization and expect the translated text on the next frame. The modifier
 * chip test also checks that the chip's label depends on the instrument, and that its width and
 * background tint change with the modifier.
 */
using StrikeCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LabelTests
{
    private const float Step = 1f / 60f;

    [Fact]
    public void TipLanguageTranslatesItsTextOnceLocalizationIsReady()
    {
        Engine.Reset();
        // Clearing the static instance that earlier tests may have left means the component starts
        // with no translator available.
        Localization.Instance = null;
        GameObject tip = new GameObject("Tip", typeof(RectTransform));
        tip.AddComponent<Text>().text = "peerjoined";
        tip.AddComponent<TipLanguage>();
        // Three frames without a Localization must leave the key exactly as written, not blank.
        Engine.Frames(3, Step);
        Assert.Equal("peerjoined", tip.GetComponent<Text>().text);

        new GameObject("Localization").AddComponent<Localization>();
        Engine.Frame(Step);
        Assert.Equal("Joined the lobby:", tip.GetComponent<Text>().text);
    }

    [Fact]
    public void TranslateTextMeshProShowsItsSourceTextOnceLocalizationIsReady()
    {
        Engine.Reset();
        Localization.Instance = null;
        GameObject label = new GameObject("Label", typeof(RectTransform));
        TextMeshProUGUI text = label.AddComponent<TextMeshProUGUI>();
        WidgetTests.Add<TranslateTextMeshPro>(label, t => t.SourceText = "noserversfound");
        Engine.Frames(3, Step);
        // Unlike TipLanguage, the key here is held in SourceText rather than in the text field, so
        // the label stays empty until a translation exists.
        Assert.Equal("", text.text);

        new GameObject("Localization").AddComponent<Localization>();
        Engine.Frame(Step);
        Assert.Equal("No servers found.", text.text);
        // Blanking the text and then toggling the object shows that the translation is applied
        // again on enable, not only once.
        text.text = "";
        label.SetActive(false);
        label.SetActive(true);
        Assert.Equal("No servers found.", text.text);
    }

    [Fact]
    public void ModifierFlowElementNamesTheModifierForTheInstrumentAndMarksScoreDisablingOnes()
    {
        Engine.Reset();
        new GameObject("Localization").AddComponent<Localization>();
        GameObject chip = new GameObject("Modifier", typeof(RectTransform));
        TextMeshProUGUI text = new GameObject("Text", typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
        Image background = chip.AddComponent<Image>();
        ModifierFlowElement element = WidgetTests.Add<ModifierFlowElement>(chip, e =>
        {
            WidgetTests.SetSerialized(e, "textbox", text);
            WidgetTests.SetSerialized(e, "layoutElement", chip.AddComponent<LayoutElement>());
            WidgetTests.SetSerialized(e, "background", background);
        });
        // Starting inactive checks that ActivateTintedLabel switches the chip on by itself.
        chip.SetActive(false);

        element.ActivateTintedLabel((int)Modifier.ExtendedSustains, Instrument.Guitar);
        Assert.True(chip.activeSelf);
        Assert.Equal(Modifier.ExtendedSustains, element.CurrentModifier);
        Assert.Equal("All HOPOs", text.text);
        // Works out to 9 * 18 + 10 = 172 for the nine-character "All HOPOs".
        Assert.Equal(9 * 18f + 10f, chip.GetComponent<LayoutElement>().preferredWidth);
        Assert.Equal(new Color(0.105f, 0.105f, 0.105f), background.color);

        // The same modifier value gives a different label for pro drums.
        element.ActivateTintedLabel((int)Modifier.ExtendedSustains, Instrument.ProDrums);
        Assert.Equal("All Kicks", text.text);

        // A raw flag value changes the background from the dark grey (0.105) to red (0.643, 0, 0).
        element.ActivateTintedLabel(0x4000, Instrument.Guitar);
        Assert.Equal(new Color(0.643f, 0f, 0f), background.color);
    }
}
