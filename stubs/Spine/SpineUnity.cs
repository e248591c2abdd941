// Stand-in for the spine-unity runtime (Spine.Unity): the skeleton data asset (animation names,
// lengths and keyed events, filled by the host) and SkeletonAnimation, the behaviour that plays it.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        /// <summary>Adds an animation with its length and keyed events (name, time); returns this.</summary>
        public SkeletonDataAsset AddAnimation(string name, float duration, params (string name, float time)[] events)
        {
            var anim = new Animation(name, duration);
            foreach (var (evName, time) in events) anim.events.Add(new Event(new EventData(evName), time));
            anim.events.Sort((a, b) => a.Time.CompareTo(b.Time));
            animations[name] = anim;
            return this;
        }

        public Animation FindAnimation(string name) => name != null && animations.TryGetValue(name, out var a) ? a : null;
    }

    /// <summary>Plays the skeleton: each frame the state advances by Time.deltaTime x timeScale.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public float timeScale = 1f;

        // Made on first access, so they also work on objects whose Awake never ran; not copied by Instantiate.
        [System.NonSerialized] Skeleton _skeleton;
        [System.NonSerialized] AnimationState _state;

        public Skeleton skeleton => _skeleton ??= new Skeleton(initialSkinName);
        public AnimationState AnimationState => _state ??= new AnimationState(() => skeletonDataAsset);
        public AnimationState state => AnimationState;

        void Update() => AnimationState.Update(Time.deltaTime * timeScale);
    }
}

// UnitEntity imports this namespace; nothing in it is used.
namespace Spine.Unity.AttachmentTools
{
    public static class AttachmentTools { }
}
