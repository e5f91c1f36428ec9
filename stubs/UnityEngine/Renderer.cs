// Stand-in for UnityEngine.Renderer: what the game sets on a renderer is kept; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;

        private readonly MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyBlock.CopyTo(properties);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyTo(propertyBlock);
        }
    }
}
