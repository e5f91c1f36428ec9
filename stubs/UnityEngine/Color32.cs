// Stand-in for UnityEngine.Color32 (Unity's RGBA byte color, the pixel type of texture data).
namespace UnityEngine
{
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;
    }
}
