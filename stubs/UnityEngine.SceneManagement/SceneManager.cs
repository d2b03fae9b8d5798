// Stand-in for the engine's scene manager: scenes are built by the player's registered builders (EngineHost.RegisterScene).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>At the end of the frame every object not kept by DontDestroyOnLoad is destroyed and the scene's builder runs.</summary>
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = EngineHost.CurrentScene }; }
    }
}
