// Stand-in for Unity's GameObject: components, RequireComponent, activation and its messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal int SceneHandle;
        internal bool Unloading;

        private bool _activeSelf = true;

        /// <summary>
        /// A plain field with no range check, so any int is stored as given; Unity's layer property
        /// accepts only 0 to 31 and logs an error for other values.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        /// <summary>Passing typeof(RectTransform) gives a UI object, as in Unity.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool isUi = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(isUi ? new RectTransform() : new Transform());
            EngineLoop.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform)) AddComponent(type);
            }
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public SceneManagement.Scene scene => new SceneManagement.Scene(transform.root.gameObject.SceneHandle);

        /// <summary>Destroyed, or in a scene being unloaded: such objects get no more messages.</summary>
        internal bool IsGone => IsDestroyed || transform.root.gameObject.Unloading;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy) EngineLoop.ActiveChanged(this, !wasActive);
        }

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.RequiredType) is null) AddComponent(require.RequiredType);
            }

            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            EngineLoop.Wake(this);
            return component;
        }

        private void Attach(Component component)
        {
            component.AttachTo(this);
            Components.Add(component);
        }

        private Component GetComponent(Type type) => Components.Find(type.IsInstanceOfType);

        public T GetComponent<T>()
        {
            foreach (Component component in Components)
            {
                if (component is T found) return found;
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            foreach (Component component in gameObject.Components)
            {
                if (component is T match) found.Add(match);
            }
            foreach (Transform child in gameObject.transform.Children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }
    }
}
