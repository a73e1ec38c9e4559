using System;

namespace DrameLor.Framework.Core.Events
{
    public interface IEventBus
    {
        /// <summary>
        /// Disposing the returned subscription removes the handler.
        /// </summary>
        IDisposable Subscribe<T>(Action<T> handler);

        void Publish<T>(T eventData);
    }
}
