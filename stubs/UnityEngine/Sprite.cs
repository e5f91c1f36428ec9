// Stand-in for UnityEngine.Sprite: an image asset (a blank placeholder, or a part of a texture).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        // The nine-slice borders (left, bottom, right, top) in pixels.
        public Vector4 border { get; }

        public float pixelsPerUnit { get; } = 100f;

        // The corners in the texture (top left, top right, bottom left, bottom right), from 0 to 1.
        public Vector2[] uv
        {
            get
            {
                float w = texture != null ? texture.width : 1f, h = texture != null ? texture.height : 1f;
                float left = rect.x / w, right = (rect.x + rect.width) / w, bottom = rect.y / h, top = (rect.y + rect.height) / h;
                return new[] { new Vector2(left, top), new Vector2(right, top), new Vector2(left, bottom), new Vector2(right, bottom) };
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
