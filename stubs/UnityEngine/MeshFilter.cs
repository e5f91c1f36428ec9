// Stand-in for UnityEngine.MeshFilter: holds the mesh a renderer shows.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }
}
