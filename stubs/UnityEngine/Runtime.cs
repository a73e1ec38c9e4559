// Stand-ins for Unity's runtime services: Time, Random, Debug (writes to standard output), Cursor,
// Application, the inspector attributes, coroutines and their waits, and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double Elapsed;
        internal static double UnscaledElapsed;
        internal static int FrameCount;

        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float unscaledDeltaTime)
        {
            FrameCount++;
            // This stub puts no cap on the step, while Unity limits deltaTime to
            // Time.maximumDeltaTime, so a long unscaled step gives a larger deltaTime here than it
            // would in Unity.
            deltaTime = unscaledDeltaTime * timeScale;
            Elapsed += deltaTime;
            UnscaledElapsed += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            Elapsed = UnscaledElapsed = deltaTime = 0f;
            FrameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);

        /// <summary>The upper bound is exclusive, as in Unity's int overload.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.WriteLine($"error: {message}");

        public static void LogException(Exception exception) =>
            Console.WriteLine($"error: {exception.GetType().Name}: {exception.Message}");
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Only raises the quitting event and nothing stops running; in a built player, Unity's
        /// Quit also shuts the application down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        /// <summary>
        /// The header text is thrown away here, while Unity's HeaderAttribute keeps it in its
        /// header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>
        /// The bounds are thrown away here, while Unity's RangeAttribute keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : PropertyAttribute
    {
        public MinAttribute(float min)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) => RequiredType = requiredComponent;

        internal Type RequiredType { get; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        /// <summary>Scaled time.</summary>
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float Seconds;

        /// <summary>Unscaled time: it runs on while Time.timeScale is zero.</summary>
        public WaitForSecondsRealtime(float time) => Seconds = time;
    }

    /// <summary>Resumes after the frame's updates; a nested IEnumerator runs to its end first.</summary>
    public sealed class Coroutine
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private int _frame;
        private double _resumeAt;
        private bool _realtime;
        private bool _done;

        internal readonly MonoBehaviour Owner;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            _stack.Push(routine);
            EngineLoop.Coroutines.Add(this);
        }

        internal void Stop()
        {
            _done = true;
            EngineLoop.Coroutines.Remove(this);
        }

        internal void Tick()
        {
            if (_done) return;
            if (Owner.IsDestroyed || Owner.gameObject.IsGone)
            {
                Stop();
                return;
            }
            double now = _realtime ? Time.UnscaledElapsed : Time.Elapsed;
            if (Time.FrameCount > _frame && now + 1e-5 >= _resumeAt) Advance();
        }

        internal void Advance()
        {
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Stop();
                    return;
                }

                if (_done) return;
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) Stop();
                    continue;
                }

                _frame = Time.FrameCount;
                switch (top.Current)
                {
                    case IEnumerator nested:
                        _stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        _realtime = false;
                        _resumeAt = Time.Elapsed + wait.Seconds;
                        return;
                    case WaitForSecondsRealtime wait:
                        _realtime = true;
                        _resumeAt = Time.UnscaledElapsed + wait.Seconds;
                        return;
                    // Any other yielded value, including a Coroutine or an AsyncOperation, resumes
                    // on the next frame; in Unity, yielding either of those waits until it has
                    // finished.
                    default:
                        _resumeAt = 0;
                        return;
                }
            }
        }
    }

    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;

        internal void Complete() => completed?.Invoke(this);
    }
}
