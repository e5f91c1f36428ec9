using UnityEngine;

// A pooled note object that a note renderer places on the highway and skins for its note.
public interface INoteView : IColorDisplay
{
    // The note's own scale (the note size setting), which the view scales from.
    Vector3 baseScale { set; }

    void PlaceNote(Vector3 position, int lane, Note note, bool starPowerActive, bool flag);
}
