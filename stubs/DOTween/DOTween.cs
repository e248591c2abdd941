// Stand-in for DOTween (DG.Tweening): the static entry points, the value enums the scripts name,
// and the hidden behaviour that ticks every running tween once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    // Only the values the scripts name; every ease runs linear here.
    public enum Ease { Linear }
    // Paths run as straight pieces between their points whatever the type or mode.
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D, TopDown2D }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenTicker ticker;

        // Engine.Reset destroys every object: drop the tweens with them.
        static DOTween() { Engine.Resetting += () => KillAll(); }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = 0f;
            return Add(new Tweener(null, duration, () => from = getter(), p => setter(from + (endValue - from) * p)));
        }

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            Color from = default;
            return Add(new Tweener(null, duration, () => from = getter(), p => setter(Color.Lerp(from, endValue, p))));
        }

        public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endAlpha, float duration)
        {
            float from = 0f;
            return Add(new Tweener(null, duration, () => from = getter().a, p =>
            {
                Color c = getter();
                c.a = from + (endAlpha - from) * p;
                setter(c);
            }));
        }

        /// <summary>Kills the running tweens whose id Equals this one (ids are often strings built at runtime).</summary>
        public static int Kill(object id, bool complete = false) => KillWhere(t => Equals(t.id, id), complete);

        public static int KillAll(bool complete = false)
        {
            int n = KillWhere(t => true, complete);
            active.Clear();
            return n;
        }

        // ShortcutExtensions.DOKill: the running tweens of that target.
        internal static int KillTarget(UnityEngine.Object target, bool complete) =>
            KillWhere(t => ReferenceEquals(t.target, target), complete);

        static int KillWhere(Func<Tween, bool> match, bool complete)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || !match(t)) continue;
                if (complete) { Guard(t, t.Complete); }
                t.killed = true;
                n++;
            }
            return n;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            active.Add(t);
            // Unity's == null: true also when the old ticker was destroyed (scene reset).
            if (ticker == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                ticker = go.AddComponent<DOTweenTicker>();
            }
            return t;
        }

        // A tween put in a sequence is played by it, not on its own.
        internal static void Release(Tween t) => active.Remove(t);

        // One frame: every tween running at the start of the pass advances by its delta time.
        internal static void Tick()
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed) continue;
                // Safe mode: a tween whose target was destroyed just stops.
                if (t.TargetDestroyed()) { t.killed = true; continue; }
                float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                Guard(t, () => t.Advance(dt));
            }
            active.RemoveAll(t => t.killed);
        }

        // A throwing setter or callback kills its own tween only.
        static void Guard(Tween t, Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                t.killed = true;
                Debug.Log("DOTween: tween killed after an exception: " + e);
            }
        }
    }

    // The hidden object that drives the tweens, kept across scene loads. It ticks in LateUpdate, so a
    // tween started in any Update makes its first step in that same frame whatever the update order.
    internal class DOTweenTicker : MonoBehaviour
    {
        void LateUpdate() => DOTween.Tick();
    }
}
