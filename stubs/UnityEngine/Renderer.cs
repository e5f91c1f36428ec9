// Stand-in for UnityEngine.Renderer: what the game sets on a renderer is kept; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;

        public int sortingOrder;

        public string sortingLayerName = "Default";

        public Material sharedMaterial;

        private Material ownMaterial;

        private readonly MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

        // Like Unity, the renderer's own copy of its shared material, made on first use.
        public Material material
        {
            get
            {
                if (ownMaterial == null)
                {
                    ownMaterial = sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                }
                return ownMaterial;
            }
            set { ownMaterial = sharedMaterial = value; }
        }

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
