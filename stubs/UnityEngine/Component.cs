// Stand-in for UnityEngine.Component: a part of a GameObject, forwarding lookups to it.

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject
        {
            get { return gameObjectRef; }
            internal set { gameObjectRef = value; }
        }

        public Transform transform
        {
            get { return gameObjectRef.transform; }
        }

        public override string name
        {
            get { return gameObjectRef.name; }
            set { gameObjectRef.name = value; }
        }

        public string tag
        {
            get { return gameObjectRef.tag; }
            set { gameObjectRef.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return gameObjectRef.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectRef.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectRef.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, System.Collections.Generic.List<T> results)
        {
            results.Clear();
            results.AddRange(gameObjectRef.GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectRef.GetComponentInParent<T>();
        }
    }
}
