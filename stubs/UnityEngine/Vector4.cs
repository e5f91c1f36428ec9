// Stand-in for UnityEngine.Vector4 (Unity's 4D vector, used for shader parameters).
namespace UnityEngine
{
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public float this[int index]
        {
            // Any other index gives w here, while Unity throws IndexOutOfRangeException.
            get { return index == 0 ? x : index == 1 ? y : index == 2 ? z : w; }
        }
    }
}
