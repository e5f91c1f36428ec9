// Stand-in for UnityEngine.Sprite: an image asset (a blank placeholder here).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
