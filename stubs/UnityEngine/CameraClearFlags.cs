// Stand-in for UnityEngine.CameraClearFlags: what a camera clears the screen to, with Unity's values.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Nothing = 4
    }
}
