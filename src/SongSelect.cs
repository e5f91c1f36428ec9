using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The song select screen; here only the row widgets that SongListAdder hands it, kept for the screen to fill.
public class SongSelect : MonoBehaviour
{
    // The rows' panels, top to bottom.
    public SongSelectPanel[] ˀʷʺʿʻʶʶʴʶʽʶ;

    // The rows' first images.
    public Image[] ʷʺʳʲʷʸʻʺʾˀʲ;

    public TextMeshProUGUI[] titleTexts;

    public TextMeshProUGUI[] artistTexts;

    public TextMeshProUGUI[] thirdTexts;

    public TextMeshProUGUI[] fourthTexts;

    public ScrollingText[] titleScrollers;

    public ScrollingText[] artistScrollers;

    public Image[] secondImages;

    public Image[] thirdImages;

    // Takes the rows' other widgets: artist, third and fourth texts, the title and artist scrollers, two images.
    public void ʵʶʿˁʵʽʻʶˁʷˁ(TextMeshProUGUI[] artists, TextMeshProUGUI[] fourths, ScrollingText[] titleScrolls,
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

    // Takes the rows' title texts.
    public void ˁʻʸʹˁʽʿʻʴʿʽ(TextMeshProUGUI[] titles)
    {
        titleTexts = titles;
    }

    // The online setlist starts with its first song (the player selection comes next), or is given up.
    public void StartSetlist()
    {
        GlobalVariables.instance.ʼʶʺʿʲˁʳʵʲʵʶ = true;
        GlobalVariables.instance.setlistIndex = 0;
        GlobalVariables.instance.trackMetaData = SongLibrary.SongBuffer[0];
    }

    public void CancelSetlist()
    {
        GlobalVariables.instance.ʼʶʺʿʲˁʳʵʲʵʶ = false;
        SongLibrary.SongBuffer.Clear();
    }
}
