// Stand-in for UnityEngine.SpriteRenderer: keeps the sprite and colour the game sets.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public Color color = Color.white;
    }
}
