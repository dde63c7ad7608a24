// Stand-in for the DOTween tweening plug-in: tweens advance on the engine host's frame loop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object id, target;
        internal Ease ease = Ease.Unset;
        internal float duration, delay, elapsed, overshootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude, period;
        internal TweenCallback onComplete;
        internal bool started, killed;

        internal abstract void Begin();
        internal abstract void Apply(float k);
        internal abstract void End();
    }

    public abstract class Tweener : Tween { }

    sealed class Tweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> resolveEnd;
        T from, to;

        internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> resolveEnd = null)
        {
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.resolveEnd = resolveEnd;
            this.duration = duration;
            to = endValue;
        }

        internal override void Begin()
        {
            from = getter();
            if (resolveEnd != null) to = resolveEnd(from, to);
        }

        internal override void Apply(float k) => setter(lerp(from, to, k));
        internal override void End() => setter(to);
    }

    public static class DOTween
    {
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        static readonly List<Tween> tweens = new List<Tween>();

        [ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.Updated += Update;
            EngineHost.Resetting += () =>
            {
                foreach (var t in tweens) t.killed = true;
                tweens.Clear();
                defaultEaseOvershootOrAmplitude = 1.70158f;
            };
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new Tweener<float>(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k), null);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Add(new Tweener<Color>(getter, setter, endValue, duration, (a, b, k) => a + (b - a) * k), null);

        internal static Tweener Add(Tweener t, object target)
        {
            t.target = target;
            tweens.Add(t);
            return t;
        }

        public static int Kill(object targetOrId, bool complete = false) =>
            Kill(t => Equals(t.id, targetOrId) || Equals(t.target, targetOrId), complete);

        public static int KillAll(bool complete = false) => Kill(t => true, complete);

        static int Kill(Func<Tween, bool> match, bool complete)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || !match(t)) continue;
                t.killed = true;
                count++;
                if (complete && !TargetGone(t)) Run(t, () => { if (!t.started) t.Begin(); Finish(t); });
            }
            tweens.RemoveAll(t => t.killed);
            return count;
        }

        static bool TargetGone(Tween t) => t.target is UnityEngine.Object o && o == null;

        static void Finish(Tween t)
        {
            t.killed = true;
            t.End();
            t.onComplete?.Invoke();
        }

        static void Run(Tween t, Action step)
        {
            try { step(); }
            catch (Exception e)
            {
                t.killed = true;
                Debug.LogException(e);
            }
        }

        static void Update(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (TargetGone(t)) { t.killed = true; continue; }
                t.elapsed += deltaTime;
                if (t.elapsed < t.delay) continue;
                Run(t, () =>
                {
                    if (!t.started) { t.started = true; t.Begin(); }
                    float time = t.elapsed - t.delay;
                    if (time >= t.duration) Finish(t);
                    else t.Apply(Evaluate(t.ease, time, t.duration, t.overshootOrAmplitude, t.period));
                });
            }
            tweens.RemoveAll(t => t.killed);
        }

        static float Evaluate(Ease ease, float time, float duration, float amplitude, float period)
        {
            float k = time / duration;
            switch (ease)
            {
                case Ease.InSine: return 1 - MathF.Cos(k * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(k * MathF.PI / 2);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * k) - 1);
                case Ease.InQuad: return k * k;
                case Ease.Unset:
                case Ease.OutQuad: return -k * (k - 2);
                case Ease.InOutQuad: return k < 0.5f ? 2 * k * k : -0.5f * ((2 * k - 1) * (2 * k - 3) - 1);
                case Ease.InCirc: return 1 - MathF.Sqrt(1 - k * k);
                case Ease.OutCirc: return MathF.Sqrt(1 - (k - 1) * (k - 1));
                case Ease.OutElastic:
                    if (k <= 0) return 0;
                    if (period == 0) period = duration * 0.3f;
                    float s;
                    if (amplitude < 1) { amplitude = 1; s = period / 4; }
                    else s = period / (2 * MathF.PI) * MathF.Asin(1 / amplitude);
                    return amplitude * MathF.Pow(2, -10 * k) * MathF.Sin((k * duration - s) * 2 * MathF.PI / period) + 1;
                // Eases without a case here advance linearly in this stub, such as the Cubic,
                // Back, Bounce and Flash families. DOTween applies the curve each one names.
                default: return k;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshootOrAmplitude = overshoot;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.overshootOrAmplitude = amplitude;
            t.period = period;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, Func<Vector3, Vector3, Vector3> resolveEnd = null) =>
            DOTween.Add(new Tweener<Vector3>(get, set, end, duration, (a, b, k) => a + (b - a) * k, resolveEnd), target);

        static Tweener Target(Tweener t, object target)
        {
            t.target = target;
            return t;
        }

        static float Nearest(float from, float to)
        {
            while (to - from > 180) to -= 360;
            while (to - from < -180) to += 360;
            return to;
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            V3(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Target(DOTween.To(() => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, endValue, duration), t);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            Target(DOTween.To(() => t.localScale.x, x => { var s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration), t);

        /// <summary>
        /// The mode argument is ignored: each Euler axis always heads to the end angle within 180
        /// degrees of its start. So FastBeyond360 and the axis-add modes do not make the full or
        /// relative turns they make in DOTween.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            V3(t, () => t.eulerAngles, v => t.rotation = Quaternion.Euler(v), endValue, duration,
                (from, to) => new Vector3(Nearest(from.x, to.x), Nearest(from.y, to.y), Nearest(from.z, to.z)));

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            V3(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);

        public static Tweener DOColor(this Material m, Color endValue, float duration) =>
            Target(DOTween.To(() => m.color, c => m.color = c, endValue, duration), m);

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            Target(DOTween.To(() => g.color, c => g.color = c, endValue, duration), g);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            Target(DOTween.To(() => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue, duration), g);
    }
}
