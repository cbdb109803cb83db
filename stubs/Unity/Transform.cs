// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// Transform hierarchy (parent/children, local/world position, rotation, scale) and RectTransform state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Self is defined here, while Unity also has World, so every call to Rotate takes the
    /// local branch.
    /// </summary>
    public enum Space { Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        [SerializeField] internal Vector3 _localPosition = Vector3.zero;
        [SerializeField] internal Quaternion _localRotation = Quaternion.identity;
        [SerializeField] internal Vector3 _localScale = Vector3.one;

        internal Transform() { }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count) throw new UnityException("Transform child out of bounds");
            return _children[index];
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            for (var a = p; a != null; a = a._parent)
                if (a == this) throw new InvalidOperationException("Cannot parent a transform to its own child");
            bool wasActive = _gameObject.activeInHierarchy;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowActive = _gameObject.activeInHierarchy;
            if (nowActive && !wasActive) Engine.Activated(_gameObject);
            else if (!nowActive && wasActive) Engine.Deactivated(_gameObject);
        }

        internal void SetParentRaw(Transform p)
        {
            if (_parent != null) _parent._children.Remove(this);
            _parent = p;
            if (p != null) p._children.Add(this);
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its order unchanged in this stub, unlike Unity, where a
            // root's sibling index reorders it among the scene's root objects.
            if (_parent == null) return;
            var list = _parent._children;
            list.Remove(this);
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        // ---- space ----
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localRotation * Vector3.Scale(_localScale, p) + _localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = _parent == null ? p : _parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(_localRotation) * (v - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) _localRotation = _localRotation * q;
            else rotation = q * rotation;
        }
    }

    /// <summary>UI layout state. anchoredPosition is kept in step with localPosition through the anchors
    /// (Unity's relation); no layout pass is run.</summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _sizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 _pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return _anchorMin; } set { var ap = anchoredPosition; _anchorMin = value; anchoredPosition = ap; } }
        public Vector2 anchorMax { get { return _anchorMax; } set { var ap = anchoredPosition; _anchorMax = value; anchoredPosition = ap; } }
        public Vector2 sizeDelta { get { return _sizeDelta; } set { _sizeDelta = value; } }
        public Vector2 pivot { get { return _pivot; } set { _pivot = value; } }

        Rect ParentRect { get { return _parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }

        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var a = new Vector2(Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
                return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { var r = AnchorReference; return new Vector2(_localPosition.x - r.x, _localPosition.y - r.y); }
            set { var r = AnchorReference; _localPosition = new Vector3(value.x + r.x, value.y + r.y, _localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = pr.width * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                float h = pr.height * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

        /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen point to the rect's local plane. With a camera, the camera's mapping is used;
        /// without one (overlay canvas) the screen point is the world point.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 world;
            // Unlike Unity, which casts a ray into the rectangle's plane and returns false when it
            // misses, this stub takes the point at the z distance between camera and rect and
            // returns true for any non-null rect.
            if (cam != null)
            {
                var z = rect.position.z - cam.transform.position.z;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, z));
            }
            else world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            var lp = rect.InverseTransformPoint(world);
            localPoint = new Vector2(lp.x, lp.y);
            return true;
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
