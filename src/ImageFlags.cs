using System;

/// <summary>
/// Bit flags for which images to show; values combine with OR.
/// </summary>
[Flags]
public enum ImageFlags : byte
{
    NONE = 0,
    PLAYBACK_INFO = 1,
    ALBUM_ART = 2,
    BACKGROUND = 4
}
