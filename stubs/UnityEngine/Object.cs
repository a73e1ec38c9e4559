// Stand-in for Unity's UnityEngine.Object (Unity itself can't be had here): names, Instantiate,
// deferred Destroy, lookups, and destroyed objects comparing equal to null.
using System;

namespace UnityEngine
{
    public class Object
    {
        private string _name;

        internal bool IsDestroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)EngineLoop.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent);

        /// <summary>Happens at the end of the frame, as in Unity.</summary>
        public static void Destroy(Object obj) => EngineLoop.DestroyLater(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target is Component component ? component.gameObject : (GameObject)target;
            gameObject.transform.root.gameObject.SceneHandle = EngineLoop.DontDestroyOnLoadHandle;
        }

        /// <summary>Skips inactive objects, as Unity's default does.</summary>
        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (GameObject gameObject in EngineLoop.Objects)
            {
                if (!gameObject.activeInHierarchy || gameObject.IsGone) continue;
                foreach (Component component in gameObject.Components)
                {
                    if (component is T found) return found;
                }
            }
            return null;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDestroyed;
            bool bNull = b is null || b.IsDestroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsDestroyed;

        public override int GetHashCode() => base.GetHashCode();
    }

    public class ScriptableObject : Object
    {
        /// <summary>The independent copy that Instantiate makes.</summary>
        internal virtual Object Clone() => (Object)MemberwiseClone();
    }
}
