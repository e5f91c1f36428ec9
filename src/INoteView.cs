using UnityEngine;

public interface INoteView : IColorDisplay
{
    Vector3 baseScale { set; }

    void PlaceNote(Vector3 position, int lane, Note note, bool starPowerActive, bool lefty);
}
