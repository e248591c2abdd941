// Stand-in for the Spine runtime (namespace Spine): animations with keyed events, the skeleton's
// colour and skin, and the animation state that plays an animation per track and fires its
// Event and Complete callbacks as time passes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class EventData
    {
        public string Name { get; }
        public EventData(string name) { Name = name; }
    }

    public class Event
    {
        public EventData Data { get; }
        public float Time { get; }
        public Event(EventData data, float time) { Data = data; Time = time; }
    }

    public class Animation
    {
        public string Name { get; }
        public float Duration { get; }
        internal readonly List<Event> events = new List<Event>();   // ordered by time
        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        internal double time;
        internal int loopsDone, nextEvent;
        internal bool completed;
    }

    public class Skeleton
    {
        public Color Color { get; private set; } = new Color(1f, 1f, 1f, 1f);
        public string SkinName { get; private set; }
        public Skeleton(string skinName) { SkinName = skinName; }
        public void SetColor(Color color) { Color = color; }
        public void SetSkin(string skinName) { SkinName = skinName; }
    }

    public class AnimationState
    {
        // Tolerance so a time summed from frame steps counts as reaching a key at that time.
        const double Eps = 1e-5;

        public event Action<TrackEntry, Spine.Event> Event;
        public event Action<TrackEntry> Complete;

        readonly Func<Spine.Unity.SkeletonDataAsset> data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(Func<Spine.Unity.SkeletonDataAsset> data) { this.data = data; }

        /// <summary>Starts the named animation on the track; throws if the skeleton data lacks it.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Animation anim = data()?.FindAnimation(animationName);
            if (anim == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            var entry = new TrackEntry { Animation = anim, Loop = loop };
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Advances every track by delta seconds, firing the events passed and Complete at each loop's end.</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e != null) Advance(i, e, delta);
            }
        }

        void Advance(int track, TrackEntry e, float delta)
        {
            if (e.completed) return;
            float d = e.Animation.Duration;
            e.time += delta;
            while (true)
            {
                double local = e.time - e.loopsDone * d + Eps;
                var events = e.Animation.events;
                while (e.nextEvent < events.Count && events[e.nextEvent].Time <= local)
                {
                    Spine.Event ev = events[e.nextEvent++];
                    Event?.Invoke(e, ev);
                    // A handler that set another animation ends this entry here.
                    if (tracks[track] != e) return;
                }
                if (local < d) return;
                Complete?.Invoke(e);
                if (tracks[track] != e) return;
                if (!e.Loop)
                {
                    e.completed = true;
                    e.time = d;
                    return;
                }
                e.loopsDone++;
                e.nextEvent = 0;
                if (d <= 0f) return;   // a zero-length loop completes once a frame
            }
        }
    }
}
