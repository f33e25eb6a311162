// Stand-in for the game engine's scene loading (SceneManager, Scene, AsyncOperation): the host
// registers each scene's builder in Host; a load switches scenes at the end of the frame.
namespace UnityEngine
{
    public class AsyncOperation
    {
        internal int m_Scene;

        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Host.SceneName(Host.s_ActiveScene), buildIndex = Host.s_ActiveScene };
        }

        // By name, by path ("Scene/Title" is Title) or by build index.
        public static void LoadScene(string sceneName) { Host.s_PendingScene = Host.SceneIndex(sceneName); }

        public static void LoadScene(int sceneBuildIndex) { Host.s_PendingScene = sceneBuildIndex; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Host.s_PendingAsync = new AsyncOperation { m_Scene = Host.SceneIndex(sceneName) };
            return Host.s_PendingAsync;
        }
    }
}
