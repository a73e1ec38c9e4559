using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DrameLor.Framework.Core.SceneManagement
{
    /// <summary>
    /// Loads scenes through Unity's SceneManager and reports failures instead of throwing.
    /// </summary>
    public sealed class SceneTransitionService
    {
        /// <summary>
        /// Completes once the new scene is loaded, on Unity's main thread.
        /// </summary>
        public async Task<SceneTransitionResult> LoadSceneAsync(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                return SceneTransitionResult.Failed("Scene name is empty.");
            }

            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
            if (operation == null)
            {
                return SceneTransitionResult.Failed($"Scene '{sceneName}' is not in the build.");
            }

            var completion = new TaskCompletionSource<bool>();
            operation.completed += _ => completion.SetResult(true);
            await completion.Task;

            return SceneTransitionResult.Succeeded();
        }
    }
}
