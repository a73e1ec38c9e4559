using DrameLor.Framework.Core.Lifecycle;

namespace DrameLor.Framework.Core.Events
{
    /// <summary>
    /// Registers the scene's event bus.
    /// </summary>
    public sealed class EventBusRoot : FrameworkRoot, IComposable
    {
        public void Compose()
        {
            Context.RegisterService<IEventBus>(new EventBus(), false);
        }
    }
}
