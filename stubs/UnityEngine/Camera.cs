// Stand-in for UnityEngine.Camera: keeps how the game sets it to clear the screen; nothing is drawn.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
    }
}
