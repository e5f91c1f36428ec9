// The stand-in engine's own driver (not a Unity type): the frame loop that the host and the tests run, the object
// registry, message dispatch, deferred destroys, scene builders, prefabs and registered resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();

        private static readonly List<Behaviour> behaviours = new List<Behaviour>();

        private static readonly List<Coroutine> coroutines = new List<Coroutine>();

        private static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();

        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();

        private static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        private static float fixedAccumulator;

        internal static string pendingScene;

        internal static event Action BeforeUpdate;

        internal static event Action PhysicsStep;

        internal static event Action AfterReset;

        // The scene the game asked for that no builder makes (the host stops there); null while there is none.
        public static string UnbuiltScene { get; private set; }

        public static void RegisterScene(string sceneName, Action build)
        {
            sceneBuilders[sceneName] = build;
        }

        // An asset that Resources.Load gives for the path.
        public static void RegisterResource(string path, Object asset)
        {
            Resources.registered[path] = asset;
        }

        // An asset object: never in the scene and never sent messages; Instantiate makes live copies of it.
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.isPrefab = true;
            return prefab;
        }

        public static void Frames(int count, float deltaTime)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(deltaTime);
            }
        }

        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.scaledDelta = deltaTime * Time.timeScale;
            Time.time += Time.scaledDelta;
            Time.realtimeSinceStartup += deltaTime;
            foreach (MonoBehaviour behaviour in Live().OfType<MonoBehaviour>().Where(b => !b.started))
            {
                if (IsRunning(behaviour) && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            fixedAccumulator += Time.scaledDelta;
            // Every whole fixed step in the accumulated time runs, however many there are. Unity
            // limits how much a single frame catches up, by Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                PhysicsStep?.Invoke();
                Time.inFixedStep = false;
            }
            BeforeUpdate?.Invoke();
            Broadcast("Update");
            ResumeCoroutines(false);
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            // Due destroys run here after the end-of-frame coroutines. Unity finishes destroys
            // before rendering, and rendering comes before WaitForEndOfFrame resumes, so its
            // end-of-frame coroutines no longer see those objects.
            DestroyPending();
            if (pendingScene != null)
            {
                LoadPendingScene();
                DestroyPending();
            }
        }

        // Destroys that are due, also those asked for while a scene loads (before its first frame, as in Unity).
        private static void DestroyPending()
        {
            foreach (KeyValuePair<Object, float> pending in pendingDestroys.ToList())
            {
                if (pending.Value <= Time.time)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        private static void LoadPendingScene()
        {
            string sceneName = pendingScene;
            pendingScene = null;
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.keepOnLoad).ToList())
            {
                DestroyNow(go);
            }
            if (sceneBuilders.TryGetValue(sceneName, out Action build))
            {
                build();
            }
            else
            {
                UnbuiltScene = sceneName;
            }
        }

        // Clears the world and the clocks, for a fresh run.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component component in go.components)
                {
                    component.destroyed = true;
                }
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            sceneBuilders.Clear();
            Resources.registered.Clear();
            pendingScene = null;
            UnbuiltScene = null;
            fixedAccumulator = 0f;
            Time.time = 0f;
            Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.scaledDelta = 0f;
            Time.unscaledDeltaTime = 0f;
            AfterReset?.Invoke();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && g.inScene).ToList();
        }

        private static List<Behaviour> Live()
        {
            return behaviours.Where(b => !b.destroyed).ToList();
        }

        private static bool IsRunning(Behaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabledFlag && behaviour.gameObject.activeInHierarchy;
        }

        private static void Broadcast(string message)
        {
            foreach (Behaviour behaviour in Live())
            {
                if (IsRunning(behaviour) && (!(behaviour is MonoBehaviour mono) || mono.started))
                {
                    Send(behaviour, message);
                }
            }
        }

        internal static void Awaken(Component component)
        {
            if (!(component is Behaviour behaviour) || behaviour.awoken)
            {
                return;
            }
            behaviour.awoken = true;
            behaviours.Add(behaviour);
            Send(behaviour, "Awake");
            if (IsRunning(behaviour))
            {
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.inScene)
            {
                return;
            }
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component component in t.gameObject.components.ToList())
                {
                    if (component is Behaviour behaviour && behaviour.awoken)
                    {
                        if (IsRunning(behaviour))
                        {
                            Send(behaviour, "OnEnable");
                        }
                    }
                    else
                    {
                        Awaken(component);
                    }
                }
            }
        }

        internal static void Deactivate(List<GameObject> wereActive)
        {
            foreach (GameObject go in wereActive)
            {
                if (go.activeInHierarchy || go.destroyed)
                {
                    continue;
                }
                foreach (Behaviour behaviour in go.components.OfType<Behaviour>().ToList())
                {
                    if (behaviour.awoken && behaviour.enabledFlag && !behaviour.destroyed)
                    {
                        Send(behaviour, "OnDisable");
                    }
                }
                StopCoroutinesOf(go);
            }
        }

        private static void StopCoroutinesOf(GameObject go)
        {
            foreach (Coroutine coroutine in coroutines.Where(c => c.owner.gameObject == go || ReferenceEquals(c.owner.gameObject, go)))
            {
                coroutine.Stop();
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> subtree = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                foreach (GameObject g in subtree)
                {
                    foreach (Behaviour behaviour in g.components.OfType<Behaviour>().ToList())
                    {
                        if (behaviour.awoken && IsRunning(behaviour))
                        {
                            Send(behaviour, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in subtree)
                {
                    foreach (Behaviour behaviour in g.components.OfType<Behaviour>().ToList())
                    {
                        if (behaviour.awoken && !behaviour.destroyed)
                        {
                            Send(behaviour, "OnDestroy");
                        }
                    }
                    StopCoroutinesOf(g);
                }
                go.transform.LinkToParent(null);
                foreach (GameObject g in subtree)
                {
                    g.destroyed = true;
                    foreach (Component component in g.components)
                    {
                        component.destroyed = true;
                    }
                    objects.Remove(g);
                }
                behaviours.RemoveAll(b => b.destroyed);
                return;
            }
            if (obj is Component comp)
            {
                if (comp is Behaviour behaviour)
                {
                    if (behaviour.awoken && IsRunning(behaviour))
                    {
                        Send(behaviour, "OnDisable");
                    }
                    if (behaviour.awoken)
                    {
                        Send(behaviour, "OnDestroy");
                    }
                    behaviours.Remove(behaviour);
                }
                foreach (Coroutine coroutine in coroutines.Where(c => ReferenceEquals(c.owner, comp)))
                {
                    coroutine.Stop();
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            if (!coroutine.owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + coroutine.owner.name + "' is inactive!");
                coroutine.Stop();
                return;
            }
            coroutines.Add(coroutine);
            coroutine.lastFrame = Time.frameCount;
            coroutine.Advance();
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.Ready(endOfFrame) && (endOfFrame || coroutine.lastFrame != Time.frameCount))
                {
                    coroutine.lastFrame = Time.frameCount;
                    coroutine.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Send(Component target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return;
            }
            // Any message that returns an IEnumerator is started as a coroutine here. Unity does
            // this for Start and some event messages, but not for Update, FixedUpdate or
            // LateUpdate.
            if (result is IEnumerator routine && target is MonoBehaviour mono)
            {
                mono.StartCoroutine(routine);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            string key = type.FullName + "." + message + "/" + argCount;
            if (messageCache.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            // A method is found only when it has exactly as many parameters as arguments are sent.
            // So an OnCollisionEnter2D declared without its Collision2D is not called here, while
            // Unity calls either form.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount && !m.IsGenericMethod);
            }
            messageCache[key] = found;
            return found;
        }
    }
}
