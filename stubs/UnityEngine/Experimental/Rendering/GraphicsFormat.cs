// Stand-in for UnityEngine.Experimental.Rendering.GraphicsFormat: a texture's pixel format.
namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat
    {
        R8G8B8A8_SRGB
    }
}
