// Stand-in for UnityEngine.KeyCode: the keyboard keys the game reads, with Unity's values.
namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        UpArrow = 273,
        DownArrow = 274
    }
}
