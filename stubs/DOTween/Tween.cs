// Stand-in for DOTween (DG.Tweening): Tween, Tweener (one value over time) and Sequence
// (tweens and callbacks on a timeline). Times are compared with a tiny tolerance so that a
// callback at t fires on the frame where the summed frame times reach t.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        const double Eps = 1e-5;

        internal object id;
        internal UnityEngine.Object target;
        internal bool unscaled, killed, started;
        internal int loops = 1;             // -1: forever
        internal Action onComplete;
        double elapsed;                     // time inside the current loop
        int loopsDone;

        internal abstract float Duration { get; }   // one loop
        internal abstract void Begin();              // first play: read the start values
        internal abstract void Play(float time);     // show the state at this time of a loop
        internal virtual void Rewind() { }           // back to the start of a loop

        // UnityEngine.Object's == null is also true for a destroyed object.
        internal virtual bool TargetDestroyed() => !ReferenceEquals(target, null) && target == null;

        internal static bool Reached(double time, double at) => time + Eps >= at;

        // A running tween (not in a sequence) moves on by dt, looping and completing.
        internal void Advance(float dt)
        {
            if (!started) { started = true; Begin(); }
            elapsed += dt;
            while (!killed)
            {
                float d = Duration;
                bool end = Reached(elapsed, d);
                Play(end ? d : (float)elapsed);
                if (killed || !end) return;
                loopsDone++;
                if (loops >= 0 && loopsDone >= Math.Max(loops, 1))
                {
                    killed = true;
                    onComplete?.Invoke();
                    return;
                }
                elapsed = Math.Max(0, elapsed - d);
                Rewind();
                if (d <= 0) return;   // a zero-length endless loop plays once a frame
            }
        }

        // Kill(..., complete: true): jump to the end and fire OnComplete.
        internal void Complete()
        {
            if (!started) { started = true; Begin(); }
            Play(Duration);
            killed = true;
            onComplete?.Invoke();
        }

        // Played by the sequence that owns it (its own loops are not repeated there).
        internal void PlayNested(float time)
        {
            if (!started) { started = true; Begin(); }
            Play(time);
        }
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action begin;
        readonly Action<float> apply;   // share of the way, 0..1 (every ease is linear)

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
        }

        internal override float Duration => duration;
        internal override void Begin() => begin();
        internal override void Play(float time) => apply(duration > 0 ? Math.Min(1f, time / duration) : 1f);
    }

    public sealed class Sequence : Tween
    {
        class Item { public float at; public Tween tween; public Action callback; public bool done; }

        readonly List<Item> items = new List<Item>();   // ordered by start time
        float duration;

        internal override float Duration => duration;

        /// <summary>Plays the tween after everything already in the sequence; the sequence owns it.</summary>
        public Sequence Append(Tween t)
        {
            DOTween.Release(t);
            Add(new Item { at = duration, tween = t });
            duration += t.Duration;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            Add(new Item { at = duration, callback = callback });
            return this;
        }

        /// <summary>Fires the callback once the sequence's time reaches atPosition.</summary>
        public Sequence InsertCallback(float atPosition, Action callback)
        {
            Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        internal override void Begin() { }

        internal override void Play(float time)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item it = items[i];
                if (it.done) continue;
                if (!Reached(time, it.at)) break;
                if (it.callback != null)
                {
                    it.done = true;
                    it.callback();
                }
                else
                {
                    float span = it.tween.Duration;
                    bool end = Reached(time - it.at, span);
                    it.tween.PlayNested(end ? span : time - it.at);
                    if (end)
                    {
                        it.done = true;
                        it.tween.onComplete?.Invoke();
                    }
                }
                if (killed) return;
            }
        }

        internal override void Rewind()
        {
            foreach (Item it in items)
            {
                it.done = false;
                it.tween?.Rewind();
            }
        }

        internal override bool TargetDestroyed()
        {
            foreach (Item it in items)
            {
                if (it.tween != null && it.tween.TargetDestroyed()) return true;
            }
            return base.TargetDestroyed();
        }
    }
}
