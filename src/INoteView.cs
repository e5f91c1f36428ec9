/*
 * Note visual that accepts a scale and places itself for a lane, note, star power state and lefty
 * layout.
 */
using UnityEngine;

public interface INoteView : IColorDisplay
{
    Vector3 Scale { set; }

    void PlaceNote(Vector3 position, int lane, Note note, bool starPowerActive, bool lefty);
}
