// Stand-in for the Unity engine's object model and frame loop (UnityEngine): not Unity, only what the
// game's scripts call, plus Engine, the few members a host uses to build scenes and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Tracks every live GameObject in one list and treats a destroyed object as equal to null.
    /// Each frame runs in a fixed order: frame hooks, Start for scripts not yet started, Update,
    /// due coroutines, physics, animators and queued destroys. A pending scene swap comes last,
    /// unloading all objects and then running that scene's builder.
    /// </summary>
    public class Object
    {
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
        internal bool destroyed;
        internal bool isAsset;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override string ToString() => name;

        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.destroyQueue.Add(obj);
        }

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Engine.Clone(original, parent, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.LiveObjects().SelectMany(g => g.components).OfType<T>().ToArray();
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute { public string fileName, menuName; }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject", bool rect = false)
        {
            this.name = name;
            isAsset = Engine.buildingAssets;
            Add(rect ? new RectTransform() : new Transform());
            if (!isAsset) Engine.objects.Add(this);
        }

        internal Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Add(new T());
            if (!isAsset && activeInHierarchy) Engine.Awake(c);
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public IEnumerable<T> GetComponentsInChildren<T>() =>
            activeInHierarchy || isAsset ? components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())) : Enumerable.Empty<T>();
        public T GetComponentInParent<T>() => GetComponent<T>() ?? (transform.parent == null ? default : transform.parent.gameObject.GetComponentInParent<T>());

        /// <summary>
        /// Only the flag changes, unlike Unity, which sends OnEnable or OnDisable and awakes
        /// scripts whose object becomes active for the first time.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(g => g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.tag == tag).ToArray();

        /// <summary>
        /// A message that no component handles passes silently, unlike Unity's default, which logs
        /// an error when there is no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(c, methodName, value);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get => go; internal set => go = value; }
        public override string name { get => go.name; set => go.name = value; }
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal float wakeTime;
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = this };
            if (Engine.Advance(co)) Engine.coroutines.Add(co);
            return co;
        }
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            var so = new T { isAsset = true, name = typeof(T).Name };
            Engine.Call(so, "OnEnable", null);
            return so;
        }
    }

    public static class Debug
    {
        public static Action<string> logger = Console.WriteLine;
        public static void Log(object message) => logger(message?.ToString());
        public static void LogError(object message) => logger("Error: " + message);
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// deltaTime is a constant, so every frame advances the clock by exactly 0.05 s, unlike
        /// Unity, where it is the measured length of the last frame.
        /// </summary>
        public static float deltaTime = 0.05f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; isAsset = true; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) => assets[path] = asset;
        public static T Load<T>(string path) where T : Object
        {
            // Unity's Resources.Load gives null for a path it lacks. Here only a missing sprite
            // under Image/ is made up, and any other missing path still gives null.
            if (!assets.TryGetValue(path, out var asset) && path.StartsWith("Image/") && typeof(T) == typeof(Sprite))
                assets[path] = asset = new Sprite(path.Substring(6)); // missing art: a blank sprite with a name
            return asset as T;
        }
    }

    namespace SceneManagement
    {
        public static class SceneManager
        {
            public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        }
    }

    /// <summary>The host's side of the engine: scenes, assets and the frame loop.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<Action> frameHooks = new List<Action>();
        public static bool buildingAssets;
        public static string sceneName, pendingScene;

        public static IEnumerable<GameObject> LiveObjects() => objects.Where(g => g.activeInHierarchy).ToList();

        public static void Reset()
        {
            Unload();
            destroyQueue.Clear();
            pendingScene = null; Time.time = 0;
        }

        static void Unload()
        {
            foreach (var g in objects) foreach (Object o in g.components.Prepend<Object>(g)) o.destroyed = true;
            objects.Clear(); coroutines.Clear(); Physics2D.pairs.Clear();
        }

        /// <summary>
        /// Frame sends no FixedUpdate or LateUpdate, and physics runs once per frame after Update,
        /// unlike Unity, which steps physics and FixedUpdate at a fixed rate before Update and
        /// calls LateUpdate after it.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            foreach (var hook in frameHooks.ToList()) Guard(hook);
            List<MonoBehaviour> toStart;
            while ((toStart = Behaviours().Where(b => !b.started).ToList()).Count > 0)
                foreach (var b in toStart) { b.started = true; Call(b, "Start", null); }
            foreach (var b in Behaviours()) if (b.started) Call(b, "Update", null);
            foreach (var co in coroutines.ToList())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (Time.time >= co.wakeTime - 1e-4f && !Advance(co)) coroutines.Remove(co);
            }
            Physics2D.Step();
            foreach (var animator in LiveObjects().SelectMany(g => g.components).OfType<Animator>().ToList())
                if (animator.enabled) Guard(animator.Tick);
            foreach (var obj in destroyQueue.ToList()) Kill(obj);
            destroyQueue.Clear();
            if (pendingScene != null)
            {
                sceneName = pendingScene;
                pendingScene = null;
                Unload();
                scenes[sceneName]();
            }
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f; t += Time.deltaTime) Frame();
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            LiveObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && !b.destroyed).ToList();

        /// <summary>
        /// Destroyed scripts get no OnDisable or OnDestroy message, unlike Unity, which sends both
        /// before removing them.
        /// </summary>
        static void Kill(Object obj)
        {
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) Kill(child.gameObject);
                g.transform.parent?.children.Remove(g.transform);
                foreach (var c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException; Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault(l => !l.Contains(" System.") && !l.Contains(" MySql."))?.Trim()); }
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Call(b, "Awake", null); }
        }

        /// <summary>Calls a script's message method by name, as Unity's messages do, logging what it throws.</summary>
        internal static void Call(object target, string method, object arg)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                if (m == null) continue;
                Guard(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }));
                return;
            }
        }

        internal static bool Advance(Coroutine co)
        {
            bool more = false;
            Guard(() => more = co.routine.MoveNext());
            // Any yielded value other than WaitForSeconds, a nested IEnumerator or Coroutine
            // included, waits only until the next frame, unlike Unity, which waits for a nested
            // coroutine to finish.
            if (more) co.wakeTime = Time.time + (co.routine.Current is WaitForSeconds w ? w.seconds : 0.0001f);
            return more;
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var root = original is Component oc ? oc.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(root, map);
            foreach (var pair in map) if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            copy.name = root.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            if (!copy.isAsset) foreach (var c in copy.GetComponentsInChildren<Component>().ToList()) Awake(c);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject from, Dictionary<Object, Object> map)
        {
            var to = new GameObject(from.name, from.transform is RectTransform) { tag = from.tag, activeSelf = from.activeSelf };
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (var c in from.components.Skip(1))
                map[c] = to.Add((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in from.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(to.transform, false);
            return to;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.FieldType == typeof(object)
                        || typeof(IDictionary).IsAssignableFrom(f.FieldType)) continue;
                    var value = f.GetValue(from) ?? (typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsArray ? Activator.CreateInstance(f.FieldType) : null);
                    f.SetValue(to, CopyValue(value, map)); // as Unity's serializer, a list field is never null
                }
        }

        internal static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
                case Events.UnityEventBase e: return e.Copy(map);
                default: return value;
            }
        }
    }
}
