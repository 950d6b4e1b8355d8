/*
 * Stand-in for the engine's GameObject: a named node of the scene hierarchy holding components (its Transform
 * first). AddComponent honours [RequireComponent]; SetActive drives Awake/OnEnable/OnDisable of the subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _inScene;    // a root of a loaded scene (children follow their parent)
        internal bool _persistent; // a root kept across scene loads

        public GameObject(string name) : this(name, typeof(Transform), true)
        {
        }

        internal GameObject(string name, Type transformType, bool inScene)
        {
            this.name = name;
            _transform = (Transform)EngineHost.CreateComponent(transformType, this);
            _components.Add(_transform);
            if (inScene)
                EngineHost.AddRoot(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return _activeSelf && !_dying && !_destroyed &&
                       (_transform._parent != null ? _transform._parent.gameObject.activeInHierarchy : _inScene);
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
                EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in require._types)
                    if (required != null && GetComponent(required) == null)
                        AddComponent(required);
            if (typeof(Transform).IsAssignableFrom(type))
                return ReplaceTransform(type);
            if (type.IsAbstract)
            {
                Debug.LogError("Cannot add the abstract component " + type.FullName);
                return null;
            }
            Component component = EngineHost.CreateComponent(type, this);
            _components.Add(component);
            if (component is Behaviour behaviour)
                EngineHost.Refresh(behaviour);
            return component;
        }

        /// <summary>
        /// Adding a RectTransform to an object with a plain Transform replaces it, keeping place and children.
        /// </summary>
        private Transform ReplaceTransform(Type type)
        {
            Transform old = _transform;
            if (type.IsInstanceOfType(old))
                return old;
            var replacement = (Transform)EngineHost.CreateComponent(type, this);
            replacement.localPosition = old.localPosition;
            replacement.localScale = old.localScale;
            replacement._parent = old._parent;
            if (old._parent != null)
                old._parent._children[old._parent._children.IndexOf(old)] = replacement;
            replacement._children.AddRange(old._children);
            foreach (Transform child in replacement._children)
                child._parent = replacement;
            _components[0] = _transform = replacement;
            old._destroyed = true;
            return replacement;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return ComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return ComponentsInChildren<T>(includeInactive).ToArray();
        }

        private IEnumerable<T> ComponentsInChildren<T>(bool includeInactive)
        {
            return Subtree(includeInactive).SelectMany(o => o._components.OfType<T>());
        }

        /// <summary>
        /// This object and its descendants, depth first; without includeInactive only those active in the hierarchy.
        /// </summary>
        internal List<GameObject> Subtree(bool includeInactive)
        {
            var result = new List<GameObject>();
            AddSubtree(result, includeInactive);
            return result;
        }

        private void AddSubtree(List<GameObject> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            result.Add(this);
            foreach (Transform child in _transform._children)
                child.gameObject.AddSubtree(result, includeInactive);
        }
    }
}
