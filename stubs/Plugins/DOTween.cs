// Stand-in for DOTween (DG.Tweening): the shortcuts the scripts call (DOFade, DOLocalMoveX/Y, DOScale, DOKill,
// OnComplete). Tweens run over the engine's frames (EngineHost.BeforeFrame, Time.deltaTime) with DOTween's default
// ease (OutQuad); a tween whose target was destroyed is killed, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Action start;              // captures the start value at the first update
        internal Action<float> apply;       // eased 0..1
        internal TweenCallback onComplete;
        internal bool started, killed;
        public bool IsActive() => !killed;
        public void Kill(bool complete = false) => DOTween.Kill(this, complete);
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        internal static Tweener Add(object target, float duration, Action start, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, start = start, apply = apply };
            active.Add(t);
            EngineHost.BeforeFrame -= Update;   // the host's Reset may clear its hooks: hook again each time
            EngineHost.BeforeFrame += Update;
            return t;
        }

        static bool TargetGone(Tween t) => t.target is UnityEngine.Object o && o == null;

        static void Update()
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed) continue;
                if (TargetGone(t)) { t.killed = true; continue; }
                if (!t.started) { t.started = true; t.start(); }
                t.elapsed += Time.deltaTime;
                float p = t.duration <= 0 ? 1 : Mathf.Clamp01(t.elapsed / t.duration);
                t.apply(p * (2 - p));           // Ease.OutQuad
                if (p >= 1) Complete(t);
            }
            active.RemoveAll(t => t.killed);
        }

        static void Complete(Tween t)
        {
            t.killed = true;
            t.onComplete?.Invoke();
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (t.killed) return;
            if (complete && !TargetGone(t))
            {
                if (!t.started) { t.started = true; t.start(); }
                t.apply(1);
                Complete(t);
            }
            t.killed = true;
        }

        // Kills the tweens whose target is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in active.ToArray())
                if (!t.killed && ReferenceEquals(t.target, targetOrId)) { Kill(t, complete); n++; }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(target, duration, () => from = target.color.a,
                p => { var c = target.color; c.a = from + (endValue - from) * p; target.color = c; });
        }

        /// <summary>
        /// The snapping argument is ignored in this stub, so the x value always moves smoothly;
        /// DOTween instead rounds the tweened value to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return DOTween.Add(target, duration, () => from = target.localPosition.x,
                p => { var v = target.localPosition; v.x = from + (endValue - from) * p; target.localPosition = v; });
        }

        /// <summary>
        /// Here too snapping is ignored and y moves without rounding, unlike DOTween, which snaps
        /// the tweened value to whole numbers when the flag is set.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0;
            return DOTween.Add(target, duration, () => from = target.localPosition.y,
                p => { var v = target.localPosition; v.y = from + (endValue - from) * p; target.localPosition = v; });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(target, duration, () => from = target.localScale,
                p => target.localScale = from + (endValue - from) * p);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
