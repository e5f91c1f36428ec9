// Stand-in for UnityEngine.Camera: keeps its viewport rect, view angle, target and how it clears the screen; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The vertical view angle in degrees.
        public float fieldOfView = 60f;

        // Null: the camera renders to the screen.
        public RenderTexture targetTexture;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
    }
}
