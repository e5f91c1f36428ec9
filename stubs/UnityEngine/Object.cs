// Stand-in for UnityEngine.Object: destroyed objects compare equal to null, deferred Destroy, hierarchy-copying Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        private readonly int instanceId = ++nextInstanceId;

        private string objectName = "";

        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object obj ? this == obj : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Here a child object, or a component on one, marks its whole root hierarchy to be
                // kept. Unity's DontDestroyOnLoad works only for root GameObjects, or components
                // on them, and logs a warning for a child.
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component component in go.components)
                {
                    if (type.IsInstanceOfType(component) && (!(component is Behaviour behaviour) || behaviour.enabled))
                    {
                        found.Add(component);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate(original, parent, position, rotation);
        }

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            return Clone(original, parent, worldPositionStays, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, Vector3 position, Quaternion rotation)
        {
            return Clone(original, parent, true, position, rotation);
        }

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            if (sourceRoot == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, typeof(Object), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject copyRoot = CopyHierarchy(sourceRoot, map);
            copyRoot.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, pair.Value, component is MonoBehaviour ? typeof(MonoBehaviour) : component is Behaviour ? typeof(Behaviour) : typeof(Component), map);
                }
            }
            Transform copyTransform = copyRoot.transform;
            if (parent != null)
            {
                copyTransform.SetParent(parent, worldPositionStays);
            }
            if (position.HasValue)
            {
                copyTransform.position = position.Value;
                copyTransform.rotation = rotation.Value;
            }
            Engine.Activate(copyRoot);
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = GameObject.CopyOf(source, map);
            foreach (Transform child in source.transform.Children().ToList())
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.transform.LinkToParent(copy.transform);
            }
            return copy;
        }

        // Like Unity's serializer: the copy keeps its own initializers and gets the serialized fields
        // (the game's public or [SerializeField] fields; every field of a stand-in component).
        private static void CopyFields(object source, object copy, Type stopAt, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != stopAt && type != typeof(object); type = type.BaseType)
            {
                bool standIn = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A public readonly field counts as serialized here and is overwritten in the
                    // copy. Unity's serializer skips readonly fields, so in Unity such a field
                    // keeps the copy's own initializer.
                    bool serialized = (field.IsPublic && !field.IsNotSerialized) || field.IsDefined(typeof(SerializeField), false);
                    if (standIn || serialized)
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object copy) ? copy : value;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // A null field of a [Serializable] class stays null in this stub, while Unity's
            // serializer never leaves such a field null and gives the copy a new default instance.
            // The copy is also built from the value's runtime type, while Unity, outside
            // [SerializeReference], builds the field's declared type.
            if (value != null && value.GetType().IsClass && !(value is string) && value.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, copy, typeof(object), map);
                return copy;
            }
            return value;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object a, Object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(Object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
