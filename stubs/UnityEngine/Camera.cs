// Stand-in for UnityEngine.Camera: keeps its viewport rect and how it clears the screen; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
    }
}
