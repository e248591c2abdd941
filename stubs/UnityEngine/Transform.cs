// Stand-in for the Unity engine (UnityEngine): Transform hierarchy (local and world position, rotation,
// scale; a negative parent scale mirrors children), RectTransform and RectTransformUtility.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        static Quaternion Safe(Quaternion q) =>
            q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w < 1e-12f ? Quaternion.identity : q;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get { var t = this; while (t._parent != null) t = t._parent; return t; }
        }

        /// <summary>A child by name; "a/b" walks down the path.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform found = null;
                foreach (var c in t._children)
                    if (c.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = Safe(_parent == null ? value : Quaternion.Inverse(_parent.rotation) * value);
        }

        /// <summary>The world scale (product of the scales up the hierarchy).</summary>
        public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        /// <summary>A point in this transform's local space to world space.</summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = _parent == null ? world : _parent.InverseTransformPoint(world);
            Vector3 v = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>With worldPositionStays the world position, rotation and scale are kept.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, _parent)) return;
            for (var t = newParent; t != null; t = t._parent)
                if (t == this) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool before = gameObject.activeInHierarchy;
            SetParentRaw(newParent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = _parent == null ? Vector3.one : _parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Engine.ActivationChanged(gameObject, before);
        }

        internal void SetParentRaw(Transform newParent)
        {
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
        }

        internal void CopyLocalFrom(Transform src)
        {
            _localPosition = src._localPosition;
            _localRotation = src._localRotation;
            _localScale = src._localScale;
        }
    }

    /// <summary>A UI transform with a size; its world position is in screen pixels for screen-space UI.</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// In Unity, sizeDelta is the rect's size only when its anchors meet at one point; this
        /// stub always takes it as the size.
        /// </summary>
        public Vector2 sizeDelta;
    }

    public static class RectTransformUtility
    {
        /// <summary>Whether the point lies in the rect centred on rt.position with size sizeDelta x |lossyScale|.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            // Unlike Unity, which tests the rect's real corners with its pivot and rotation taken
            // in, this stub ignores both, so a rect whose pivot is off centre or that is rotated
            // is tested against a different box.
            Vector3 c = rect.position;
            Vector3 s = rect.lossyScale;
            float hw = rect.sizeDelta.x * Mathf.Abs(s.x) / 2f;
            float hh = rect.sizeDelta.y * Mathf.Abs(s.y) / 2f;
            return screenPoint.x >= c.x - hw && screenPoint.x <= c.x + hw && screenPoint.y >= c.y - hh && screenPoint.y <= c.y + hh;
        }
    }
}
