// Stand-in for UnityEngine.RenderMode: how a Canvas is placed, on the screen or in the world.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        WorldSpace
    }
}
