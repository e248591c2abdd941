// Stand-in for DOTween (DG.Tweening): the chained settings (SetId, SetEase, SetUpdate, SetLoops,
// OnComplete) and the shortcut tweens on Transform, CanvasGroup, SpriteRenderer and Slider.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>Id for DOTween.Kill(id); compared with Equals.</summary>
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }

        // Every ease runs linear.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        /// <summary>true: the tween runs on unscaled time (it plays while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }

        /// <summary>Plays the tween this many times (-1: forever), each time from its start.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }

        /// <summary>Runs when the tween ends; a later call replaces the earlier callback.</summary>
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform tr, Vector3 end, float duration)
        {
            Vector3 from = default;
            return Make(tr, duration, () => from = tr.position, p => tr.position = Vector3.Lerp(from, end, p));
        }

        public static Tweener DOMoveX(this Transform tr, float end, float duration) => MoveAxis(tr, false, false, end, duration);
        public static Tweener DOMoveY(this Transform tr, float end, float duration) => MoveAxis(tr, false, true, end, duration);
        public static Tweener DOLocalMoveX(this Transform tr, float end, float duration) => MoveAxis(tr, true, false, end, duration);
        public static Tweener DOLocalMoveY(this Transform tr, float end, float duration) => MoveAxis(tr, true, true, end, duration);

        // A single-axis move (x, or y) of the world or local position changes only that axis,
        // reading the others each frame.
        static Tweener MoveAxis(Transform tr, bool local, bool y, float end, float duration)
        {
            float from = 0f;
            return Make(tr, duration, () =>
            {
                Vector3 start = local ? tr.localPosition : tr.position;
                from = y ? start.y : start.x;
            }, p =>
            {
                Vector3 v = local ? tr.localPosition : tr.position;
                if (y) v.y = Mathf.Lerp(from, end, p);
                else v.x = Mathf.Lerp(from, end, p);
                if (local) tr.localPosition = v;
                else tr.position = v;
            });
        }

        /// <summary>Moves to end in numJumps arcs of jumpPower height.</summary>
        public static Tweener DOJump(this Transform tr, Vector3 end, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = default;
            return Make(tr, duration, () => from = tr.position, p => tr.position = Jump(from, end, jumpPower, numJumps, p));
        }

        public static Tweener DOLocalJump(this Transform tr, Vector3 end, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = default;
            return Make(tr, duration, () => from = tr.localPosition, p => tr.localPosition = Jump(from, end, jumpPower, numJumps, p));
        }

        public static Tweener DOScale(this Transform tr, Vector3 end, float duration)
        {
            Vector3 from = default;
            return Make(tr, duration, () => from = tr.localScale, p => tr.localScale = Vector3.Lerp(from, end, p));
        }

        public static Tweener DOScale(this Transform tr, float end, float duration) => tr.DOScale(new Vector3(end, end, end), duration);

        /// <summary>From the current position through the points in order, in straight pieces at even speed.</summary>
        public static Tweener DOPath(this Transform tr, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            Vector3[] pts = null;
            return Make(tr, duration, () => pts = Points(tr.position, path), p => tr.position = OnPath(pts, p));
        }

        public static Tweener DOLocalPath(this Transform tr, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            Vector3[] pts = null;
            return Make(tr, duration, () => pts = Points(tr.localPosition, path), p => tr.localPosition = OnPath(pts, p));
        }

        public static Tweener DOFade(this CanvasGroup cg, float end, float duration)
        {
            float from = 0f;
            return Make(cg, duration, () => from = cg.alpha, p => cg.alpha = Mathf.Lerp(from, end, p));
        }

        public static Tweener DOFade(this SpriteRenderer sr, float end, float duration)
        {
            float from = 0f;
            return Make(sr, duration, () => from = sr.color.a, p =>
            {
                Color c = sr.color;
                c.a = Mathf.Lerp(from, end, p);
                sr.color = c;
            });
        }

        /// <summary>
        /// DOTween's DOValue takes an optional snapping flag that rounds each step to whole
        /// numbers; this stub has no such argument and always sets the unrounded value.
        /// </summary>
        public static Tweener DOValue(this Slider slider, float end, float duration)
        {
            float from = 0f;
            return Make(slider, duration, () => from = slider.value, p => slider.value = Mathf.Lerp(from, end, p));
        }

        /// <summary>Kills the running tweens whose target is this component.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);

        static Tweener Make(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
            => DOTween.Add(new Tweener(target, duration, begin, apply));

        static Vector3 Jump(Vector3 from, Vector3 end, float power, int jumps, float p)
        {
            Vector3 v = Vector3.Lerp(from, end, p);
            float q = p * Math.Max(jumps, 1);
            q -= (float)Math.Floor(q);
            if (p >= 1f) q = 0f;
            v.y += power * 4f * q * (1f - q);
            return v;
        }

        static Vector3[] Points(Vector3 start, Vector3[] path)
        {
            var pts = new Vector3[path.Length + 1];
            pts[0] = start;
            path.CopyTo(pts, 1);
            return pts;
        }

        static Vector3 OnPath(Vector3[] pts, float p)
        {
            float total = 0f;
            for (int i = 1; i < pts.Length; i++) total += Vector3.Distance(pts[i - 1], pts[i]);
            if (p >= 1f || total <= 0f) return pts[pts.Length - 1];
            float left = p * total;
            for (int i = 1; i < pts.Length; i++)
            {
                float len = Vector3.Distance(pts[i - 1], pts[i]);
                if (left <= len && len > 0f) return Vector3.Lerp(pts[i - 1], pts[i], left / len);
                left -= len;
            }
            return pts[pts.Length - 1];
        }
    }
}
