/*
 * Outcome of a scene load: Success is true with a null Error, or false with the reason in Error. A
 * default value reads as a failure whose Error is null.
 */
namespace DrameLor.Framework.Core.SceneManagement
{
    public readonly struct SceneTransitionResult
    {
        public readonly bool Success;
        public readonly string Error;

        private SceneTransitionResult(bool success, string error)
        {
            Success = success;
            Error = error;
        }

        public static SceneTransitionResult Succeeded()
        {
            return new SceneTransitionResult(true, null);
        }

        public static SceneTransitionResult Failed(string error)
        {
            return new SceneTransitionResult(false, error);
        }
    }
}
