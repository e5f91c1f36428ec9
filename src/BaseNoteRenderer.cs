/*
 * Draws a player's notes on a lane track by reusing a fixed pool of note objects. Start builds the
 * pool and the lane layout, and mirrors the lanes for left-handed profiles. Each frame,
 * UpdateWindowBeats turns the track's start and end positions into a time window. GetVisibleRange
 * then finds the notes inside that window. RenderNotes places one pooled object per set bit of
 * each note's type, and DeactivateRemaining hides the objects left over from the previous frame.
 */
using System.Collections.Generic;
using StrikeCore;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(BasePlayer))]
public abstract class BaseNoteRenderer : MonoBehaviour, IChartSectionProvider, IColorDisplay {
    [SerializeField] protected BasePlayer basePlayer;
    protected GameManager gameManager;
    protected int noteIndex;
    [HideInInspector] public float noteSpeed;
    public float trackEndTime;
    public float trackStartTime;
    public float hitOffset;
    public float noteWidth;
    public float noteHeight;
    protected bool hasModChart;
    public GameObject notePrefab;
    protected GameObject[] noteObjects;
    protected INoteView[] noteViews;

    [Header("Note Positions")]
    [SerializeField] protected float laneCount;
    [SerializeField] protected float firstNoteXPos;
    protected float noteSpacing;
    protected float visibleDuration;
    protected float visibleStartTime;
    protected float windowStartBeat;
    protected float windowEndBeat;

    public List<Note> notes;
    protected TrackFadeManager trackFade;

    protected int maxNoteCount = 500;
    protected float defaultNoteWidth = 0.25f;
    public ChartData Section => ChartData.Notes;
    public ColorPalette Palette { get; set; }

    protected abstract int GetLaneIndex(ushort noteType);
    protected abstract Color GetNoteColor(ushort noteType);
    protected abstract void Update();

    protected virtual void Start() {
        gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
        trackFade = GetComponent<TrackFadeManager>();

        // Spreads the lanes evenly from firstNoteXPos to its mirror, so laneCount must be above 1;
        // for example firstNoteXPos -2 with 5 lanes gives spacing 1 and lanes at -2, -1, 0, 1, 2.
        noteSpacing = (-firstNoteXPos * 2f) / (laneCount - 1);

        // noteSpeed must be read before visibleDuration below, which divides by it.
        noteSpeed = basePlayer.playerStuff.playerProfile.noteSpeed.CurrentValue;
        CreateNoteObjects();
        if (basePlayer.playerStuff.playerProfile.leftyFlip) FlipNotePositions();

        // For example, trackEndTime 12, hitOffset 2 and noteSpeed 5 give a visible duration of 2.
        visibleDuration = (trackEndTime - hitOffset) / noteSpeed;
        visibleStartTime = 0;
        hasModChart = gameObject.GetComponent<BasePlayer>().playerStuff.playerProfile.HasModChartModifier && !gameObject.GetComponent<BasePlayer>().playerStuff.playerProfile.HasModifier(Modifier.NoModCharts);

        trackFade.RegisterFadeListener(this);
    }

    public void SetVisibleWindow(float startTime, float endTime, float startBeat, float endBeat) {
        trackEndTime = endTime;
        trackStartTime = startTime;
        // Uses the current noteSpeed, so this repeats the calculation Start does with the new end
        // time.
        visibleDuration = (trackEndTime - hitOffset) / noteSpeed;
    }

    /// <summary>
    /// Negating both values mirrors the lanes around x = 0: the -2/1 layout becomes lanes at 2, 1,
    /// 0, -1, -2.
    /// </summary>
    protected virtual void FlipNotePositions() {
        firstNoteXPos *= -1;
        noteSpacing *= -1;
    }
    protected virtual void CreateNoteObjects() {
        // The pool is allocated once; RenderNotes never draws more than maxNoteCount objects in a
        // frame.
        noteObjects = new GameObject[maxNoteCount];

        float width = SettingsController.noteScale.GetFloatPercent * noteWidth;
        float height = SettingsController.noteScale.GetFloatPercent * noteHeight;
        Vector2 scale = new(width, height);

        noteViews = new INoteView[maxNoteCount];

        for (int i = 0; i < maxNoteCount; i++) {
            noteObjects[i] = Instantiate(notePrefab, Vector3.zero, notePrefab.transform.rotation);
            noteObjects[i].SetActive(false);
            noteObjects[i].transform.parent = transform;
            noteObjects[i].transform.localScale = scale;
            noteViews[i] = noteObjects[i].GetComponent<INoteView>();
            // Views get whatever Palette holds when Start runs, so it has to be assigned before
            // then.
            noteViews[i].Palette = Palette;

            // Random.Range with integer bounds returns 0 or 1, so each note has an even chance of
            // being flipped vertically.
            if (BaseMenu.isLefty && Random.Range(0, 2) == 1) noteObjects[i].transform.localScale = new Vector2(width, -height);
            noteViews[i].Scale = noteObjects[i].transform.localScale;
        }
    }

    /// <summary>
    /// With notes null, GetVisibleRange returns (-1, -1) and RenderNotes returns 0.
    /// </summary>
    public virtual void Reset() {
        noteIndex = 0;
        notes = null;
    }

    /// <returns>Starting and ending index of notes that need activated/updated</returns>
    protected (int, int) GetVisibleRange<T>(List<T> noteList, ref int startIndex) where T : INoteTiming {
        if (noteList == null) return (-1, -1);
        int firstIndex = -1, lastIndex = -1;

        // Assumes the notes are sorted by Time, so the break at the first note past the window is
        // valid.
        for (int i = startIndex; i < noteList.Count; i++) {
            T note = noteList[i];

            // Checks if we have any notes, if they are distant too far in the future, and breaks if so (for efficiency)
            if (note.Time > windowEndBeat) break;
            // Checks if the note has already passed the miss bar and increases first index if it is the first (for efficiency)
            if (note.Time + note.Length < windowStartBeat) {
                // startIndex moves forward only across expired notes at the front of the list, so
                // later frames skip them; an expired note after a visible one is skipped but not
                // dropped. For example, with a window of 10 to 20, notes at 5 (length 1), 8
                // (length 4), 15 and 25 give (1, 2), and startIndex becomes 1.
                if (i == startIndex) startIndex++;
                continue;
            }

            if (firstIndex == -1) firstIndex = i;
            lastIndex = i;
        }

        return (firstIndex, lastIndex);
    }

    /// <returns>The current idle note being added</returns>
    protected int RenderNotes<T>(List<T> noteList, GameObject[] objects, SpriteRenderer[] renderers, int startIndex, int endIndex, int objectIndex = 0) where T : INoteTiming {
        if (noteList == null) return 0;
        int total = objects.Length;

        for (int i = startIndex; i <= endIndex && i < noteList.Count; i++) {
            if (objectIndex >= total) break;

            T note = noteList[i];
            // Each set bit of the note type gets its own pooled object, so a chord takes several
            // objects.
            NoteMath.BitSetEnumerator bits = NoteMath.EnumerateBits(note.NoteType).GetEnumerator();
            while (bits.MoveNext()) {
                if (objectIndex >= total) break;
                ushort noteBit = (ushort)bits.Current;
                int noteLane = GetLaneIndex(noteBit);
                objects[objectIndex].SetActive(true);
                SpriteRenderer sr = renderers[objectIndex];
                Vector2 size = sr.size;
                size.x = GetNoteSpriteWidth(noteLane);
                // For example, Length 2 at speed 5 gives a sprite height of 10.25.
                size.y = note.Length * noteSpeed + 0.25f; // HOLD NOTE SIZE
                sr.size = size;
                Color color = GetNoteColor(noteBit);
                color.a = 0.75f;
                sr.color = color;
                float zValue = NoteMath.TimeToPosition(note.Time, gameManager.displayTime, hitOffset, noteSpeed);
                objects[objectIndex].transform.localPosition = GetNotePosition(noteLane, zValue);
                objectIndex++;
            }
        }

        // The returned index lets a caller render another list after this one and then pass the
        // index to DeactivateRemaining.
        return objectIndex;
    }

    protected virtual Vector3 GetNotePosition(int lane, float zValue) {
        return new Vector3(firstNoteXPos + noteSpacing * lane, 0, zValue);
    }

    protected virtual float GetNoteSpriteWidth(int lane) => defaultNoteWidth;

    /// <summary>
    /// Must run before GetVisibleRange each frame, because the window depends on the current
    /// displayTime.
    /// </summary>
    protected void UpdateWindowBeats() {
        windowStartBeat = NoteMath.PositionToTime(trackStartTime, gameManager.displayTime, hitOffset, noteSpeed);
        windowEndBeat = NoteMath.PositionToTime(trackEndTime, gameManager.displayTime, hitOffset, noteSpeed);
    }

    public static void DeactivateRemaining(GameObject[] objects, int startIndex) {
        for (int i = startIndex; i < objects.Length; ++i) {
            GameObject current = objects[i];
            // Relies on the active objects being packed from index 0. If the last frame used 7
            // objects and this one uses 4, objects 4 to 6 are hidden and the loop stops at 7.
            if (!current.activeSelf) break;
            current.SetActive(false);
        }
    }
}
