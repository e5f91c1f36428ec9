// Stand-in for UnityEngine.Experimental.Rendering.TextureCreationFlags: options for a new texture.
namespace UnityEngine.Experimental.Rendering
{
    public enum TextureCreationFlags
    {
        None
    }
}
