// Stand-in for UnityEngine.RuntimePlatform: the platform the game runs on.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11
    }
}
