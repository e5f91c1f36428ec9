// Stand-in for UnityEngine.UI.RawImage: a UI image showing a texture with a material; nothing is drawn.
namespace UnityEngine.UI
{
    public class RawImage : Graphic
    {
        public Texture texture;

        public Material material;

        public void GraphicUpdateComplete()
        {
        }
    }
}
