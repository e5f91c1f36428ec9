// Stand-in for UnityEngine.SpriteMask: a mask that sprites may be shown inside of; kept on or off, nothing is drawn.
namespace UnityEngine
{
    public class SpriteMask : Renderer
    {
    }
}
