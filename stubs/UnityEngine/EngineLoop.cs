// Stand-in for Unity's player loop and scene loader, for the host and the tests: a build list of
// scenes that code builds, frames stepped by hand, messages sent as Unity sends them, Instantiate's
// copy, serialized fields set by name, and the main-thread SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const int DontDestroyOnLoadHandle = -1;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        private static readonly Dictionary<string, Action> BuildList = new Dictionary<string, Action>();
        private static readonly List<(string Name, AsyncOperation Operation)> PendingLoads = new List<(string, AsyncOperation)>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Messages = new Dictionary<(Type, string), MethodInfo>();
        private static MainThreadContext _mainThread = new MainThreadContext();

        private const BindingFlags Declared =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static int _suspended;
        private static int _lastHandle;

        internal static int ActiveHandle { get; private set; }
        internal static string ActiveName { get; private set; }

        public static void RegisterScene(string name, Action build) => BuildList[name] = build;

        /// <summary>Forgets every object, tween and input state, then loads the scene at once.</summary>
        public static void Start(string sceneName)
        {
            Objects.Clear();
            Coroutines.Clear();
            PendingLoads.Clear();
            PendingDestroys.Clear();
            ActiveHandle = 0;
            Time.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            InputSystem.InputSystem.Reset();
            DG.Tweening.DOTween.Reset();
            _mainThread = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(_mainThread);
            Load(sceneName);
        }

        public static void Step(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(_mainThread);
            Time.Advance(deltaTime);

            // Each scene queued by LoadSceneAsync is built whole at the start of the next Step,
            // and its operation is completed there. Unity loads in the background, often across
            // several frames.
            var loads = PendingLoads.ToArray();
            PendingLoads.Clear();
            foreach ((string name, AsyncOperation operation) in loads)
            {
                Load(name);
                operation.Complete();
            }

            InputSystem.InputSystem.Update();

            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.Started || !IsRunning(behaviour)) continue;
                behaviour.Started = true;
                Send(behaviour, "Start");
            }

            // Only Start and Update are sent each frame. FixedUpdate and LateUpdate, which Unity's
            // loop also calls, never run here.
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.Started && IsRunning(behaviour)) Send(behaviour, "Update");
            }

            foreach (Coroutine coroutine in Coroutines.ToArray()) coroutine.Tick();

            _mainThread.Pump();

            while (PendingDestroys.Count > 0)
            {
                Object target = PendingDestroys[0];
                PendingDestroys.RemoveAt(0);
                DestroyNow(target);
            }
        }

        /// <summary>What Unity's scene loader does with the values saved in a scene.</summary>
        public static void SetField(Object target, string fieldName, object value)
        {
            for (Type type = target.GetType(); type is not null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, Declared);
                if (field is null) continue;
                field.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, fieldName);
        }

        internal static bool InBuild(string name) => BuildList.ContainsKey(name);

        internal static void QueueLoad(string name, AsyncOperation operation) => PendingLoads.Add((name, operation));

        internal static void Register(GameObject gameObject)
        {
            gameObject.SceneHandle = ActiveHandle;
            Objects.Add(gameObject);
        }

        internal static GameObject[] Roots(int handle) =>
            Objects.Where(o => !o.IsDestroyed && o.transform.parent is null && o.SceneHandle == handle).ToArray();

        private static void Load(string name)
        {
            GameObject[] previous = Roots(ActiveHandle);
            foreach (GameObject root in previous) root.Unloading = true;
            foreach (GameObject root in previous) Sleep(root);
            foreach (GameObject root in previous) TearDown(root);

            ActiveHandle = ++_lastHandle;
            ActiveName = name;
            _suspended++;
            try
            {
                BuildList[name]();
            }
            finally
            {
                _suspended--;
            }

            foreach (GameObject root in Roots(ActiveHandle)) Wake(root);
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            Objects.SelectMany(o => o.Components).OfType<MonoBehaviour>().ToArray();

        private static bool IsRunning(MonoBehaviour behaviour) =>
            behaviour.IsLive && !behaviour.IsDestroyed && !behaviour.gameObject.IsGone;

        /// <summary>Awake, then OnEnable, for each component of the active part of the hierarchy.</summary>
        internal static void Wake(GameObject gameObject)
        {
            if (_suspended > 0) return;
            foreach (Component component in gameObject.Components.ToArray())
            {
                if (component is not MonoBehaviour behaviour || !gameObject.activeInHierarchy || gameObject.IsGone) continue;
                if (!behaviour.Awoken)
                {
                    behaviour.Awoken = true;
                    Send(behaviour, "Awake");
                }
                if (behaviour.enabled && !behaviour.IsLive && gameObject.activeInHierarchy)
                {
                    behaviour.IsLive = true;
                    Send(behaviour, "OnEnable");
                }
            }
            foreach (Transform child in gameObject.transform.Children.ToArray()) Wake(child.gameObject);
        }

        internal static void ActiveChanged(GameObject gameObject, bool active)
        {
            if (active) Wake(gameObject);
            else Sleep(gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (!behaviour.enabled) Disable(behaviour);
            else if (behaviour.gameObject.activeInHierarchy) Wake(behaviour.gameObject);
        }

        private static void Sleep(GameObject gameObject)
        {
            foreach (Component component in gameObject.Components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.StopAllCoroutines();
                    Disable(behaviour);
                }
            }
            foreach (Transform child in gameObject.transform.Children.ToArray()) Sleep(child.gameObject);
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.IsLive) return;
            behaviour.IsLive = false;
            Send(behaviour, "OnDisable");
        }

        private static void TearDown(GameObject gameObject)
        {
            foreach (Component component in gameObject.Components.ToArray())
            {
                if (component is MonoBehaviour { Awoken: true } behaviour) Send(behaviour, "OnDestroy");
                component.IsDestroyed = true;
            }
            gameObject.IsDestroyed = true;
            Objects.Remove(gameObject);
            foreach (Transform child in gameObject.transform.Children.ToArray()) TearDown(child.gameObject);
        }

        internal static void DestroyLater(Object target)
        {
            if (target is not null && !PendingDestroys.Contains(target)) PendingDestroys.Add(target);
        }

        private static void DestroyNow(Object target)
        {
            if (target.IsDestroyed) return;
            switch (target)
            {
                case GameObject gameObject:
                    Sleep(gameObject);
                    TearDown(gameObject);
                    gameObject.transform.parent?.Children.Remove(gameObject.transform);
                    break;
                case Component component:
                    if (component is MonoBehaviour behaviour)
                    {
                        behaviour.StopAllCoroutines();
                        Disable(behaviour);
                        if (behaviour.Awoken) Send(behaviour, "OnDestroy");
                    }
                    component.IsDestroyed = true;
                    component.gameObject.Components.Remove(component);
                    break;
                default:
                    target.IsDestroyed = true;
                    break;
            }
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!Messages.TryGetValue((type, message), out MethodInfo method))
            {
                // Only parameterless methods are found. Messages Unity sends with arguments, such
                // as OnTriggerEnter(Collider), are not matched by this lookup.
                for (Type current = type; current != typeof(MonoBehaviour) && method is null; current = current.BaseType)
                {
                    method = current.GetMethod(message, Declared, null, Type.EmptyTypes, null);
                }
                Messages[(type, message)] = method;
            }

            try
            {
                method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        internal static Object Clone(Object original, Transform parent)
        {
            Object copy;
            if (original is ScriptableObject asset)
            {
                copy = asset.Clone();
            }
            else
            {
                GameObject source = original is Component component ? component.gameObject : (GameObject)original;
                var map = new Dictionary<Object, Object>();
                _suspended++;
                try
                {
                    GameObject clone = CopyHierarchy(source, map);
                    clone.transform.SetParent(parent, false);
                    foreach (KeyValuePair<Object, Object> pair in map)
                    {
                        if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
                    }
                }
                finally
                {
                    _suspended--;
                }
                copy = map[original];
                Wake((GameObject)map[source]);
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.layer = source.layer;
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.Components.Skip(1))
            {
                map[component] = copy.AddComponent(component.GetType());
            }
            foreach (Transform child in source.transform.Children)
            {
                CopyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>Public and [SerializeField] fields; references into the copied hierarchy point at the copy.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Declared))
                {
                    if (field.IsInitOnly) continue;
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object reference:
                    return map.TryGetValue(reference, out Object copy) ? copy : reference;
                case Array array when typeof(Object).IsAssignableFrom(array.GetType().GetElementType()):
                    var copied = (Array)array.Clone();
                    for (int i = 0; i < copied.Length; i++) copied.SetValue(CopyValue(copied.GetValue(i), map), i);
                    return copied;
                // Listeners are dropped: the copy gets an empty UnityEvent, while Unity's
                // Instantiate copies a UnityEvent's persistent listeners.
                case UnityEvent:
                    return new UnityEvent();
                // Lists, serializable class values and arrays of non-Object elements are shared
                // with the original here. Unity's Instantiate gives the copy its own serialized
                // copies of them.
                default:
                    return value;
            }
        }

        /// <summary>Runs what awaits posted, in the frame loop, as Unity's context does.</summary>
        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback Callback, object State)> _posted =
                new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _posted.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void Pump()
            {
                while (_posted.TryDequeue(out var item)) item.Callback(item.State);
            }
        }
    }
}
