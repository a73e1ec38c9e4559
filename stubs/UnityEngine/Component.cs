// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups, enabled, coroutines.
// The messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy) are sent by EngineLoop.
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        internal void AttachTo(GameObject owner) => _gameObject = owner;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);

        public T GetComponentInParent<T>()
        {
            // Inactive parents are searched too. Unity's GetComponentInParent skips inactive
            // objects unless includeInactive is true.
            for (Transform current = transform; current is not null; current = current.parent)
            {
                T found = current.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour) EngineLoop.EnabledChanged(behaviour);
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool IsLive;
        internal bool Started;

        /// <summary>Runs at once up to the first yield; stops when the object is deactivated or destroyed.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }

            var coroutine = new Coroutine(this, routine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine?.Stop();

        /// <summary>
        /// Internal here, so game code cannot call it, while Unity's
        /// MonoBehaviour.StopAllCoroutines is public.
        /// </summary>
        internal void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in EngineLoop.Coroutines.ToArray())
            {
                if (coroutine.Owner == this) coroutine.Stop();
            }
        }
    }
}
