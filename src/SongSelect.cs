/*
 * Holds the UI widget arrays for each song panel and starts or cancels a setlist built in
 * SongLibrary.SongBuffer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongSelect : MonoBehaviour
{
    public SongSelectPanel[] songPanels;

    public Image[] panelImages;

    public TextMeshProUGUI[] titleTexts;

    public TextMeshProUGUI[] artistTexts;

    public TextMeshProUGUI[] thirdTexts;

    public TextMeshProUGUI[] fourthTexts;

    public ScrollingText[] titleScrollers;

    public ScrollingText[] artistScrollers;

    public Image[] secondImages;

    public Image[] thirdImages;

    /// <summary>
    /// Stores the given arrays as they are, replacing the earlier references.
    /// </summary>
    public void SetPanelWidgets(TextMeshProUGUI[] artists, TextMeshProUGUI[] fourths, ScrollingText[] titleScrolls,
        ScrollingText[] artistScrolls, Image[] seconds, TextMeshProUGUI[] thirds, Image[] thirdsImages)
    {
        artistTexts = artists;
        fourthTexts = fourths;
        titleScrollers = titleScrolls;
        artistScrollers = artistScrolls;
        secondImages = seconds;
        thirdTexts = thirds;
        thirdImages = thirdsImages;
    }

    public void SetTitleTexts(TextMeshProUGUI[] titles)
    {
        titleTexts = titles;
    }

    /// <summary>
    /// Needs a non-empty SongBuffer: its first song becomes the track and the index starts at 0,
    /// while an empty buffer throws.
    /// </summary>
    public void StartSetlist()
    {
        GlobalVariables.instance.isSetlistActive = true;
        GlobalVariables.instance.setlistIndex = 0;
        GlobalVariables.instance.trackMetaData = SongLibrary.SongBuffer[0];
    }

    /// <summary>
    /// Clears the buffer itself, so the queued songs are gone rather than just inactive.
    /// </summary>
    public void CancelSetlist()
    {
        GlobalVariables.instance.isSetlistActive = false;
        SongLibrary.SongBuffer.Clear();
    }
}
