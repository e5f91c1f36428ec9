// Stand-in for UnityEngine.RenderTexture: a texture a camera renders into, with its size; nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// The depth argument is ignored; Unity keeps it as depth.
    /// </summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
