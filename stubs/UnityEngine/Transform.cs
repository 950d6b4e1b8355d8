/*
 * Stand-ins for the engine's Transform (parent, ordered children, local/world position and scale; no rotation)
 * and RectTransform (a UI Transform with a size).
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            // The world position ignores rotation in this stub, which has none, unlike Unity,
            // whose Transform also rotates the local offset by each parent's rotation.
            get { return _parent == null ? _localPosition : _parent.ToWorld(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.ToLocal(value); }
        }

        /// <summary>
        /// lossyScale is internal here; in Unity it is a public read-only property.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return _parent == null ? _localScale : Multiply(_parent.lossyScale, _localScale); }
        }

        private Vector3 ToWorld(Vector3 local)
        {
            Vector3 origin = position, scale = lossyScale;
            return new Vector3(origin.x + local.x * scale.x, origin.y + local.y * scale.y, origin.z + local.z * scale.z);
        }

        private Vector3 ToLocal(Vector3 world)
        {
            Vector3 origin = position, scale = lossyScale;
            return new Vector3(Divide(world.x - origin.x, scale.x), Divide(world.y - origin.y, scale.y),
                Divide(world.z - origin.z, scale.z));
        }

        private static Vector3 Multiply(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>
        /// Moves this object under parent (last child) or to the scene root (null). Keeps the world position and scale
        /// when worldPositionStays. Activation changes that follow call OnEnable/OnDisable like SetActive.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == null)
                parent = null; // a destroyed parent counts as none
            if (ReferenceEquals(parent, _parent))
                return;
            for (Transform t = parent; t != null; t = t._parent)
                if (t == this)
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
                    return;
                }
            GameObject owner = gameObject;
            bool wasActive = owner.activeInHierarchy;
            Vector3 worldPosition = position, worldScale = lossyScale;
            if (parent == null)
                owner._persistent = Root()._persistent;
            Detach();
            Attach(parent);
            if (worldPositionStays)
            {
                position = worldPosition;
                localScale = parent == null ? worldScale : new Vector3(Divide(worldScale.x, parent.lossyScale.x),
                    Divide(worldScale.y, parent.lossyScale.y), Divide(worldScale.z, parent.lossyScale.z));
            }
            if (wasActive != owner.activeInHierarchy)
                EngineHost.RefreshTree(owner);
        }

        private GameObject Root()
        {
            Transform t = this;
            while (t._parent != null)
                t = t._parent;
            return t.gameObject;
        }

        internal void Detach()
        {
            if (_parent != null)
                _parent._children.Remove(this);
            else
                EngineHost.RemoveRoot(gameObject);
            _parent = null;
        }

        internal void Attach(Transform parent)
        {
            _parent = parent;
            if (parent != null)
                parent._children.Add(this);
            else
                EngineHost.AddRoot(gameObject);
        }

        /// <summary>
        /// SetSiblingIndex is private in this stub, while Unity's Transform makes it public.
        /// </summary>
        private void SetSiblingIndex(int index)
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent._children.Insert(Math.Max(0, Math.Min(index, _parent._children.Count)), this);
            }
            else
            {
                EngineHost.Roots.Remove(gameObject);
                EngineHost.Roots.Insert(Math.Max(0, Math.Min(index, EngineHost.Roots.Count)), gameObject);
            }
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }
    }

    public class RectTransform : Transform
    {
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }
    }
}
