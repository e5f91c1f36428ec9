// Stand-in for UnityEngine.Sprite: an image asset (a blank placeholder, or a part of a texture).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
