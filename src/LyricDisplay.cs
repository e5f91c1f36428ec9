/*
 * Shows the lyric phrase playing at the current song time. Initialize stores the manager, builds
 * phrases from its chart and blanks the text. Each Update picks the first phrase whose
 * start-inclusive, end-exclusive range holds songTime and joins that phrase's syllable texts; it
 * shows nothing when no phrase matches.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class LyricDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI lyricText;

    private GameManager gameManager;

    private List<VocalPhrase> phrases = new List<VocalPhrase>();

    public void Initialize(GameManager manager)
    {
        gameManager = manager;
        phrases = ChartProcessor.BuildVocalPhrases(manager.Chart);
        lyricText.text = "";
    }

    private void Update()
    {
        // Before Initialize runs, nothing is searched or shown.
        if (gameManager == null)
        {
            return;
        }
        VocalPhrase phrase = phrases.FirstOrDefault(p => p.StartTime <= gameManager.songTime && gameManager.songTime < p.EndTime);
        lyricText.text = phrase == null ? "" : string.Concat(phrase.Syllables.Select(s => s.Text));
    }
}
