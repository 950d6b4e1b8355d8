/*
 * Stand-in for the engine's base Object: names, "fake null" (a destroyed object equals null), Destroy at the end of
 * the frame, DontDestroyOnLoad, Instantiate (deep copy of a hierarchy, references inside it remapped to the copies)
 * and FindObjectOfType(s) over active objects of the loaded scenes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private static readonly Dictionary<Type, FieldInfo[]> _serializedFields = new Dictionary<Type, FieldInfo[]>();

        internal bool _destroyed; // gone: compares equal to null from now on
        internal bool _doomed;    // Destroy was called; it happens at the end of the frame
        internal bool _dying;     // being destroyed right now (OnDisable/OnDestroy running)

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Equals compares references only, so a destroyed object does not equal null here, unlike
        /// Unity, whose Equals treats a destroyed object as equal to null as == does.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        private static bool IsNull(Object obj)
        {
            return (object)obj == null || obj._destroyed;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
                EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(gameObject))
                return;
            if (gameObject.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else
                gameObject._persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindAll(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindAll(typeof(T)).Cast<T>().ToArray();
        }

        private static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject root in EngineHost.Roots.ToArray())
                foreach (GameObject gameObject in root.Subtree(false))
                {
                    if (type.IsInstanceOfType(gameObject))
                        yield return gameObject;
                    foreach (Component component in gameObject._components)
                        if (type.IsInstanceOfType(component))
                            yield return component;
                }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Copies the whole GameObject of original (or original itself when it is an asset such as a Sprite). The copy
        /// keeps activeSelf; it gets Awake/OnEnable here if it is active in the hierarchy where it lands.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var clone = (T)original.MemberwiseClone();
                clone._doomed = false;
                clone.name = original.name + "(Clone)";
                return clone;
            }

            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (IsNull(parent))
                copy.transform.localPosition = source.transform.position;
            copy.transform.Attach(IsNull(parent) ? null : parent);
            EngineHost.RefreshTree(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Creates the copies of the objects and components (no lifecycle calls yet) and links the copied hierarchy.
        /// </summary>
        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType(), false);
            copy._activeSelf = source._activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source._components.Skip(1))
            {
                Component componentCopy = EngineHost.CreateComponent(component.GetType(), copy);
                copy._components.Add(componentCopy);
                map[component] = componentCopy;
            }
            foreach (Transform child in source.transform._children)
                CopyTree(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
                field.SetValue(target, CopyValue(field.GetValue(source), map));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                    return value;
                case Object obj:
                    return map.TryGetValue(obj, out Object copy) ? copy : obj;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                        listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType)
                return value;
            // A [Serializable] plain class is copied by value.
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map);
            return instance;
        }

        /// <summary>
        /// The fields the engine would serialize: public or [SerializeField] fields of game types, every field of the
        /// engine's own types (their state), never [NonSerialized], readonly, or of a type that cannot be serialized.
        /// </summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (_serializedFields.TryGetValue(type, out FieldInfo[] fields))
                return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly && IsSerializable(field.FieldType) &&
                        (t.Assembly == typeof(Object).Assembly || field.IsPublic ||
                         field.IsDefined(typeof(SerializeField), false)))
                        list.Add(field);
            return _serializedFields[type] = list.ToArray();
        }

        private static bool IsSerializable(Type type)
        {
            // Every struct passes this check, while Unity serializes only primitives, enums, its
            // own structs and custom structs marked [Serializable].
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            // Jagged arrays and lists of arrays or lists pass this check and are copied, unlike
            // Unity, which does not serialize nested containers.
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            string ns = type.Namespace ?? "";
            return type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false) &&
                   !typeof(Delegate).IsAssignableFrom(type) && ns != "System" && !ns.StartsWith("System.");
        }
    }
}
