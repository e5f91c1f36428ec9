// Stand-in for UnityEngine.UI.Image: a UI image; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
    }
}
