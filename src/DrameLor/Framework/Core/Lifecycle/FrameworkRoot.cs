using UnityEngine;

namespace DrameLor.Framework.Core.Lifecycle
{
    /// <summary>
    /// A subsystem's entry point in a scene. The bootstrap sets Context before any Compose.
    /// </summary>
    public abstract class FrameworkRoot : MonoBehaviour
    {
        public FrameworkContext Context { get; internal set; }
    }
}
