/*
 * Builds a setlist. Awake empties the shared song buffer. AddSong appends the song to both the
 * local list and that buffer, and adds a display label. SetEditable remembers the previous flag so
 * that RestoreEditing can bring it back.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetlistMenu : MonoBehaviour
{
    public readonly List<SongEntry> songs = new List<SongEntry>();

    public readonly List<string> labels = new List<string>();

    public bool editable = true;

    private bool editableBefore = true;

    private void Awake()
    {
        SongLibrary.SongBuffer.Clear();
    }

    public void AddSong(SongEntry song, int speed, string addedBy)
    {
        songs.Add(song);
        SongLibrary.SongBuffer.Add(song);
        // A speed of 150 gives "Name (150%) - adder"; a speed of 100 leaves out the percent.
        labels.Add(song.Name_StrippedTags + (speed != 100 ? " (" + speed + "%)" : "") + " - " + addedBy);
    }

    public void SetEditable(bool value)
    {
        // Only one previous value is kept, so two SetEditable calls in a row lose the first value.
        editableBefore = editable;
        editable = value;
    }

    public void RestoreEditing()
    {
        editable = editableBefore;
    }
}
