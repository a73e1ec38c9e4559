// Stand-in for DOTween (DG.Tweening): float tweens, sequences (Append, Join, AppendCallback), ease,
// OnComplete, Kill and Complete, advanced each frame by a DontDestroyOnLoad component on scaled time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    /// <summary>
    /// This enum has only five eases, where DOTween defines many more. Unset, like any value not
    /// listed, falls to the OutQuad curve in EaseManager.Evaluate.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad
    }

    public abstract class Tween
    {
        private Ease _ease = Ease.OutQuad;
        private TweenCallback _onComplete;
        private float _elapsed;

        internal float Duration;
        internal bool Killed;

        /// <summary>
        /// Returns the base Tween, as OnComplete does. DOTween's SetEase and OnComplete return the
        /// caller's own type, so there a Tweener or Sequence keeps its type through a chain.
        /// </summary>
        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        /// <summary>Stops where it is; OnComplete does not run.</summary>
        public void Kill()
        {
            // Kill takes no complete argument here. DOTween's Kill(true) would first jump the
            // tween to its end and run OnComplete.
            Killed = true;
            DOTween.Active.Remove(this);
        }

        /// <summary>Jumps to the end, runs what was still due and then OnComplete.</summary>
        public void Complete()
        {
            if (Killed) return;
            Render(Duration);
            Finish();
        }

        internal void Advance(float deltaTime)
        {
            _elapsed += deltaTime;
            Render(_elapsed);
            if (_elapsed >= Duration) Finish();
        }

        private void Finish()
        {
            Kill();
            _onComplete?.Invoke();
        }

        internal float Eased(float time) =>
            EaseManager.Evaluate(_ease, Duration <= 0f ? 1f : Math.Clamp(time / Duration, 0f, 1f));

        internal abstract void Render(float time);
    }

    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;

        /// <summary>begin reads the start value when the tween starts and returns how to apply a progress.</summary>
        internal Tweener(float duration, Func<Action<float>> begin)
        {
            Duration = duration;
            _begin = begin;
            DOTween.Add(this);
        }

        internal override void Render(float time)
        {
            _apply ??= _begin();
            _apply(Eased(time));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Step> _steps = new List<Step>();
        private float _lastStart;

        internal Sequence() => DOTween.Add(this);

        public Sequence Append(Tween tween)
        {
            _lastStart = Duration;
            return Insert(Duration, tween);
        }

        /// <summary>Starts with the tween appended or joined before it.</summary>
        public Sequence Join(Tween tween) => Insert(_lastStart, tween);

        public Sequence AppendCallback(TweenCallback callback)
        {
            _steps.Add(new Step { Start = Duration, Callback = callback });
            return this;
        }

        private Sequence Insert(float start, Tween tween)
        {
            DOTween.Active.Remove(tween);
            _steps.Add(new Step { Start = start, Tween = tween });
            Duration = Math.Max(Duration, start + tween.Duration);
            return this;
        }

        internal override void Render(float time)
        {
            foreach (Step step in _steps)
            {
                if (step.Done || time < step.Start) continue;
                if (step.Tween is null)
                {
                    step.Done = true;
                    step.Callback();
                    continue;
                }
                step.Tween.Render(time - step.Start);
                step.Done = time >= step.Start + step.Tween.Duration;
            }
        }

        private sealed class Step
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Done;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();
        private static DOTweenComponent _runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            TweenPlugins.To(getter, setter, endValue, duration, TweenPlugins.Lerp);

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                var runner = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(runner);
                _runner = runner.AddComponent<DOTweenComponent>();
            }
            Active.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in Active.ToArray())
            {
                if (!tween.Killed) tween.Advance(deltaTime);
            }
        }

        internal static void Reset()
        {
            Active.Clear();
            _runner = null;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            TweenPlugins.To(() => target.volume, value => target.volume = value, endValue, duration, TweenPlugins.Lerp);

        public static Tweener DOColor(this UnityEngine.UI.Image target, Color endValue, float duration) =>
            TweenPlugins.To(() => target.color, value => target.color = value, endValue, duration, TweenPlugins.Lerp);

        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration) =>
            TweenPlugins.To(() => target.color.a, value => target.color = new Color(target.color.r, target.color.g, target.color.b, value),
                endValue, duration, TweenPlugins.Lerp);

        /// <summary>
        /// There is no RotateMode argument, unlike DOTween's DOLocalRotate. The rotation here is
        /// always a normalized quaternion lerp along the shorter arc.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            TweenPlugins.To(() => target.localRotation, value => target.localRotation = value, Quaternion.Euler(endValue),
                duration, TweenPlugins.Lerp);
    }
}

namespace DG.Tweening.Core
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        public static float Evaluate(Ease ease, float t) => ease switch
        {
            Ease.Linear => t,
            Ease.InQuad => t * t,
            Ease.InOutQuad => t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t,
            _ => t * (2f - t)
        };
    }
}

namespace DG.Tweening.Plugins
{
    /// <summary>How a tween moves each kind of value from where it starts to its end.</summary>
    public static class TweenPlugins
    {
        public static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp) =>
            new Tweener(duration, () =>
            {
                T start = getter();
                return progress => setter(lerp(start, endValue, progress));
            });

        public static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static Color Lerp(Color a, Color b, float t) =>
            new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            var q = new Quaternion(Lerp(a.x, sign * b.x, t), Lerp(a.y, sign * b.y, t), Lerp(a.z, sign * b.z, t), Lerp(a.w, sign * b.w, t));
            float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }
    }
}
