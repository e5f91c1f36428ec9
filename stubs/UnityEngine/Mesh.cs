// Stand-in for UnityEngine.Mesh: vertex positions and colours, kept as the game sets them; nothing is drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];

        public Color[] colors = new Color[0];
    }
}
