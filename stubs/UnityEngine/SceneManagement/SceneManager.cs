// Stand-in for UnityEngine.SceneManagement.SceneManager: a load request is carried out at the end of the frame
// (see Engine.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }
    }
}
