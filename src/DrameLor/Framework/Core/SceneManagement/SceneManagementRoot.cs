/*
 * Builds a scene transition service in Compose, keeps it in Service and registers it with the
 * inherited Context.
 */
using DrameLor.Framework.Core.Lifecycle;

namespace DrameLor.Framework.Core.SceneManagement
{
    /// <summary>
    /// Bootstrap do subsistema.
    /// </summary>
    public sealed class SceneManagementRoot : FrameworkRoot, IComposable
    {
        /// <summary>
        /// Stays null until Compose runs.
        /// </summary>
        public SceneTransitionService Service { get; private set; }

        public void Compose()
        {
            Service = new SceneTransitionService();
            Context.RegisterService(Service, true);
        }
    }
}
