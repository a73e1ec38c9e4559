// Stand-in for Unity's SceneManagement: the scenes in the build are the ones EngineLoop.RegisterScene
// names; a load happens on a later frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int _handle;

        internal Scene(int handle) => _handle = handle;

        public string name => _handle == EngineLoop.ActiveHandle ? EngineLoop.ActiveName : "DontDestroyOnLoad";

        public GameObject[] GetRootGameObjects() => EngineLoop.Roots(_handle);
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineLoop.ActiveHandle);

        /// <summary>Null, with an error logged, for a scene that is not in the build.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!EngineLoop.InBuild(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }

            var operation = new AsyncOperation();
            EngineLoop.QueueLoad(sceneName, operation);
            return operation;
        }
    }
}
