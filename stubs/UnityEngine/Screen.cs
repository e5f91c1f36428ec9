// Stand-in for UnityEngine.Screen: a window size the host or a test sets.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1920;

        public static int height = 1080;
    }
}
