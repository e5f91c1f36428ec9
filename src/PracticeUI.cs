/*
 * Builds a column of practice statistics rows from a prefab once the game manager has a player,
 * then keeps the hit count, hit percentage, notes per second and an instrument-specific counter
 * current. Update polls the player's hit count each frame and redraws only when it rises.
 * BeginPractice supplies the note total and full-speed duration, ResetHitDisplay zeroes the live
 * counters, and SetSpeed rescales notes per second through ResetBestHit. The rows are created
 * lazily, so the text fields stay null until Update sees a player or ResetHitDisplay first runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PracticeUI : MonoBehaviour
{
    [SerializeField]
    private GameManager gameManager;

    [SerializeField]
    private GameObject elementRowPrefab;

    [SerializeField]
    private PracticeSectionDisplay sectionDisplay;

    /// <summary>
    /// Each display field holds a row's value cell; only one of fretGhostsDisplay and
    /// dynamicsDisplay is ever assigned.
    /// </summary>
    private TextMeshProUGUI PlaybackSpeedDisplay;

    private TextMeshProUGUI bestHitDisplay;

    private TextMeshProUGUI HitPercentageDisplay;

    private TextMeshProUGUI hitNotesDisplay;

    private TextMeshProUGUI NPSDisplay;

    private TextMeshProUGUI fretGhostsDisplay;

    private TextMeshProUGUI dynamicsDisplay;

    /// <summary>
    /// Despite its name, this holds a percentage, raised only by the two-argument BeginPractice.
    /// </summary>
    private int bestHitCount = 0;

    private int hitPercentage;

    private int hitNotes;

    private int totalNotes;

    private int playbackSpeed = 100;

    private float timeForOneHundredPercentSpeed;

    private bool firstDisplayRowSpawned = false;

    /// <summary>
    /// Set before InitializeGUIContent runs, so the rows are spawned at most once.
    /// </summary>
    private bool deferredDisplaySpawnFlag = false;

    private TextMeshProUGUI SpawnDisplayRow(string displayText)
    {
        GameObject row = Object.Instantiate(elementRowPrefab, Vector3.zero, Quaternion.identity, base.gameObject.transform);
        // Alternates the row background: the first row's image is disabled, the second enabled,
        // and so on.
        row.GetComponentsInChildren<Image>()[0].enabled = firstDisplayRowSpawned;
        firstDisplayRowSpawned = !firstDisplayRowSpawned;
        TextMeshProUGUI[] texts = row.GetComponentsInChildren<TextMeshProUGUI>();
        texts[0].text = Localization.Instance.TranslateText(displayText);
        // The first text is the translated label; the second is returned as the value cell.
        return texts[1];
    }

    private void Start()
    {
        if (!GlobalVariables.instance.isPracticeEnabled)
        {
            Object.Destroy(base.gameObject);
        }
    }

    private void Update()
    {
        if (gameManager._basePlayer != null)
        {
            if (!deferredDisplaySpawnFlag)
            {
                deferredDisplaySpawnFlag = true;
                InitializeGUIContent();
            }
            // Only a rising count triggers a redraw; resets go through ResetHitDisplay, which also
            // sets hitNotes back to 0.
            if (hitNotes < gameManager._basePlayer.notesHitCount)
            {
                hitNotes = gameManager._basePlayer.notesHitCount;
                // For example, 45 hits out of 60 notes gives 75.
                hitPercentage = (int)((float)hitNotes / totalNotes * 100f);
                HitPercentageDisplay.text = $"<b>{hitPercentage}</b>%";
                hitNotesDisplay.text = $"<b>{hitNotes}</b>/<b>{totalNotes}</b>";
                if (fretGhostsDisplay != null)
                {
                    fretGhostsDisplay.text = $"<b>{gameManager._basePlayer.ghostCounter}</b>";
                }
                if (dynamicsDisplay != null)
                {
                    dynamicsDisplay.text = $"<b>{gameManager._basePlayer.multiplierAccumulator}</b>/<b>{gameManager._basePlayer.multiplierModulo}</b>";
                }
            }
        }
    }

    public void SetSpeed(int percent)
    {
        playbackSpeed = percent;
        PlaybackSpeedDisplay.text = $"<b>{playbackSpeed}</b>%";
        // A new speed invalidates the best score, and the reset chain also recomputes notes per
        // second at this speed.
        ResetBestHit();
    }

    public void ResetHitDisplay()
    {
        if (!deferredDisplaySpawnFlag)
        {
            deferredDisplaySpawnFlag = true;
            InitializeGUIContent();
        }
        hitPercentage = 0;
        bestHitDisplay.text = $"<b>{bestHitCount}</b>%";
        HitPercentageDisplay.text = "<b>0</b>%";
        if (fretGhostsDisplay != null)
        {
            fretGhostsDisplay.text = "<b>0</b>";
        }
        if (dynamicsDisplay != null)
        {
            dynamicsDisplay.text = $"<b>0</b>/<b>{gameManager._basePlayer.multiplierModulo}</b>";
        }
        hitNotesDisplay.text = $"<b>0</b>/<b>{totalNotes}</b>";
        // Clears the player's counter as well, so Update does not restore the old count on the
        // next frame.
        gameManager._basePlayer.notesHitCount = 0;
        hitNotes = 0;
        UpdateNotesPerSecond();
    }

    private void UpdateNotesPerSecond()
    {
        // Uses the gaps between notes, so 101 notes span 100 gaps.
        int noteGaps = totalNotes - 1;
        if (noteGaps <= 0 || timeForOneHundredPercentSpeed <= 0f)
        {
            NPSDisplay.text = "<b>0</b> nps";
            return;
        }
        // With 100 gaps, 50 s at full speed and 80% speed, the run lasts 62.5 s, giving 1.6 nps;
        // scaling by 100 truncates to two decimals.
        int notesPerSecondTimes100 = (int)(noteGaps / (timeForOneHundredPercentSpeed / (playbackSpeed / 100f)) * 100f);
        NPSDisplay.text = $"<b>{notesPerSecondTimes100 / 100f}</b> nps";
    }

    public void ResetBestHit()
    {
        bestHitCount = 0;
        ResetHitDisplay();
    }

    public void BeginPractice(System.Collections.Generic.List<SongSection> sections, int totalPracticeNotes, float timeForFullSpeed)
    {
        hitNotes = 0;
        totalNotes = totalPracticeNotes;
        // Also spawns the rows if needed, so hitNotesDisplay exists for the next line.
        ResetBestHit();
        hitNotesDisplay.text = $"<b>0</b>/<b>{totalPracticeNotes}</b>";
        timeForOneHundredPercentSpeed = timeForFullSpeed;
        UpdateNotesPerSecond();
        sectionDisplay.LoadSectionsPlaying(sections);
    }

    public void BeginPractice(int totalPracticeNotes, float timeForFullSpeed)
    {
        hitNotes = 0;
        totalNotes = totalPracticeNotes;
        // Keeps the best score and promotes the previous run's percentage if higher, without
        // redrawing the counters.
        if (hitPercentage > bestHitCount)
        {
            bestHitCount = hitPercentage;
        }
        timeForOneHundredPercentSpeed = timeForFullSpeed;
        UpdateNotesPerSecond();
        sectionDisplay.ShowSectionAtTime();
    }

    private void InitializeGUIContent()
    {
        PlaybackSpeedDisplay = SpawnDisplayRow("Speed");
        bestHitDisplay = SpawnDisplayRow("Best Hit");
        HitPercentageDisplay = SpawnDisplayRow("Hit Percent");
        hitNotesDisplay = SpawnDisplayRow("Hit Notes");
        NPSDisplay = SpawnDisplayRow("Avg. NPS");
        if (gameManager._basePlayer.playerStuff.playerProfile.IsAnyDrumsController)
        {
            dynamicsDisplay = SpawnDisplayRow("Dynamics");
        }
        else
        {
            fretGhostsDisplay = SpawnDisplayRow("Fret Ghosts");
        }
        // Fills the speed row and, through ResetBestHit, zeroes the others; the flag is already
        // set, so ResetHitDisplay does not spawn the rows again.
        SetSpeed(100);
    }
}
