// Stand-in for UnityEngine.SpriteMaskInteraction: whether a sprite shows only inside a sprite mask.
namespace UnityEngine
{
    public enum SpriteMaskInteraction
    {
        None,
        VisibleInsideMask
    }
}
