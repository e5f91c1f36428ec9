// Stand-in for UnityEngine.SpriteRenderer: keeps the sprite, colour, size and flips the game sets.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public Color color = Color.white;

        public Vector2 size;

        public bool flipX;

        public bool flipY;

        public SpriteMaskInteraction maskInteraction;
    }
}
