// Stand-in for UnityEngine.GameObject: components, activation with OnEnable/OnDisable, tags, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        private bool active = true;

        internal bool keepOnLoad;

        internal bool isPrefab;

        /// <summary>
        /// Any string can be set here, whereas Unity rejects a tag that is not defined in its tag
        /// list.
        /// </summary>
        public string tag = "Untagged";

        public int layer;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            Transform t = (Transform)Activator.CreateInstance(transformType, true);
            t.gameObject = this;
            this.components.Add(t);
            Engine.Register(this);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal static GameObject CopyOf(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform.GetType());
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            source.transform.CopyLocalTo(copy.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                componentCopy.gameObject = copy;
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)componentCopy).enabledFlag = behaviour.enabledFlag;
                }
                copy.components.Add(componentCopy);
                map[component] = componentCopy;
            }
            return copy;
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool inScene
        {
            get { return !transform.root.gameObject.isPrefab; }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            List<GameObject> before = transform.SelfAndDescendants().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
            active = value;
            if (value)
            {
                Engine.Activate(this);
            }
            else
            {
                Engine.Deactivate(before);
            }
        }

        public bool CompareTag(string tag)
        {
            // Any string is compared as is, whereas Unity's CompareTag reports an error for a tag
            // that is not defined.
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            if (component is Transform replacement)
            {
                transform.ReplaceWith(replacement);
                components[0] = replacement;
                return replacement;
            }
            components.Add(component);
            if (activeInHierarchy && inScene)
            {
                Engine.Awaken(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        // Like Unity, the search is from this object whether it is active or not (the game looks into objects it has
        // just pooled and turned off); inactive objects below it are left out unless asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.SelfAndDescendants()
                .Where(t => includeInactive || ActiveBelow(t))
                .SelectMany(t => t.gameObject.GetComponents<T>())
                .ToArray();
        }

        private bool ActiveBelow(Transform t)
        {
            for (; t != transform; t = t.parent)
            {
                if (!t.gameObject.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                GameObject root = Engine.SceneObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
                Transform found = root?.transform.Find(parts[1]);
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined just gives an empty array here, whereas Unity throws for
            // it.
            return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
