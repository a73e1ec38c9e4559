using System;
using System.Collections.Generic;

namespace DrameLor.Framework.Core.Lifecycle
{
    /// <summary>
    /// Shared by the roots of one scene: the roots themselves and the services they register.
    /// </summary>
    public sealed class FrameworkContext
    {
        private readonly IReadOnlyList<FrameworkRoot> _roots;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public FrameworkContext(IReadOnlyList<FrameworkRoot> roots)
        {
            _roots = roots;
        }

        /// <summary>
        /// Works before that root has composed; every root of the scene is known from the start.
        /// </summary>
        public T GetRoot<T>() where T : FrameworkRoot
        {
            foreach (FrameworkRoot root in _roots)
            {
                if (root is T found)
                {
                    return found;
                }
            }

            throw new InvalidOperationException($"No {typeof(T).Name} in the scene.");
        }

        public T GetService<T>()
        {
            if (TryGetService(out T service))
            {
                return service;
            }

            throw new InvalidOperationException($"Service {typeof(T).Name} is not registered.");
        }

        public bool TryGetService<T>(out T service)
        {
            bool found = _services.TryGetValue(typeof(T), out object registered);
            service = found ? (T)registered : default;
            return found;
        }

        /// <summary>
        /// Registered under T. A second registration of T throws unless overwrite is true.
        /// </summary>
        public void RegisterService<T>(T service, bool overwrite)
        {
            if (!overwrite && _services.ContainsKey(typeof(T)))
            {
                throw new InvalidOperationException($"Service {typeof(T).Name} is already registered.");
            }

            _services[typeof(T)] = service;
        }
    }
}
