// Stand-in for UnityEngine.Gizmos: editor scene-view drawing; nothing is drawn.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
