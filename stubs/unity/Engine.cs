// Stand-in for the Unity engine: its object model, the frame loop that the host drives, coroutines,
// scenes and a plain text renderer. It is no engine; only what the game's scripts and the host use.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Clone(original, parent);

        public static T FindObjectOfType<T>() where T : Component =>
            Engine.roots.SelectMany(Engine.Tree).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        bool active = true;
        internal bool destroyed;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new RectTransform();
            Attach(transform);
            Engine.roots.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Engine.Changed(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (var require in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(require.type) == null) AddComponent(require.type);
            var component = Attach((Component)Activator.CreateInstance(type));
            if (activeInHierarchy && Engine.suppress == 0) Engine.Wake(component);
            return component;
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        Transform _parent;
        internal List<Transform> children = new();
        public Vector3 position { get; set; }
        public Vector3 right => Vector3.right;
        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent)
        {
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this); else Engine.roots.Remove(gameObject);
            _parent = parent;
            if (parent != null) parent.children.Add(this); else Engine.roots.Add(gameObject);
            if (was != gameObject.activeInHierarchy) Engine.Changed(gameObject, !was);
        }

        public void SetAsFirstSibling()
        {
            var siblings = _parent?.children ?? new List<Transform>();
            siblings.Remove(this);
            siblings.Insert(0, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Rect rect { get; set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new();
        internal Func<bool> wait;
        internal int frame;
        internal bool done;
    }

    /// <summary>
    /// The host's side of the engine: it registers scene builders, presses keys and runs frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new();
        static readonly List<MonoBehaviour> behaviours = new();
        static readonly List<Coroutine> coroutines = new();
        static readonly MainThreadContext context = new();
        static int frameCount, pendingScene = -1;
        internal static int suppress;
        internal static readonly HashSet<TMP_Text> appeared = new();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new();

        public static readonly Dictionary<int, Action> Scenes = new();
        public static int Scene { get; private set; } = -1;
        public static bool Quitting { get; internal set; }
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// Sends every https://*.platform.example address to PLATFORM_URL, path kept.
        /// </summary>
        public static string Resolve(string url) => Regex.Replace(url, @"^https://[^/]+\.platform\.example",
            (Environment.GetEnvironmentVariable("PLATFORM_URL") ?? "http://127.0.0.1:8085").TrimEnd('/'));

        public static void Press(KeyCode key) => Input.pending.Add(key);

        public static void Frame(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.down = Input.pending;
            Input.pending = new HashSet<KeyCode>();
            if (pendingScene >= 0) Load();
            context.Pump();
            foreach (var b in Live().Where(b => !b.started).ToList())
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Live().Where(b => b.started).ToList()) Send(b, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (!c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (c.frame < frameCount && (c.wait == null || c.wait())) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var text in appeared.Where(t => t.gameObject.activeInHierarchy && t.text != "")) Print(text.name, text.text);
            appeared.Clear();
        }

        internal static void LoadScene(int index) => pendingScene = index;

        static void Load()
        {
            foreach (var root in roots.ToList())
            {
                if (root.activeInHierarchy) Changed(root, false);
                foreach (var g in Tree(root))
                {
                    g.destroyed = true;
                    foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
                }
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            Scene = pendingScene;
            pendingScene = -1;
            suppress++;
            Scenes[Scene]();
            suppress--;
            foreach (var root in roots.ToList())
                if (root.activeInHierarchy) Changed(root, true);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy);

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.SelectMany(c => Tree(c.gameObject)));

        /// <summary>
        /// Runs Awake and OnEnable, or OnDisable, on the part of the tree whose active state changed;
        /// the texts that came into view print at the end of the frame.
        /// </summary>
        internal static void Changed(GameObject g, bool nowActive)
        {
            if (suppress > 0) return;
            foreach (var component in g.components.ToList())
            {
                if (nowActive) Wake(component);
                else if (component is MonoBehaviour b && b.awoken && b.enabled) Send(b, "OnDisable");
            }
            foreach (var child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) Changed(child.gameObject, nowActive);
        }

        internal static void Wake(Component component)
        {
            if (component is TMP_Text text) appeared.Add(text);
            if (component is not MonoBehaviour b) return;
            if (!b.awoken)
            {
                b.awoken = true;
                behaviours.Add(b);
                Send(b, "Awake");
            }
            if (b.enabled) Send(b, "OnEnable");
        }

        static void Send(MonoBehaviour b, string message)
        {
            if (!messages.TryGetValue(b.GetType(), out var methods))
                messages[b.GetType()] = methods = new[] { "Awake", "OnEnable", "OnDisable", "Start", "Update", "OnDestroy" }
                    .Select(m => b.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes))
                    .Where(m => m != null).ToDictionary(m => m.Name);
            if (!methods.TryGetValue(message, out var method)) return;
            try { method.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.frame = frameCount;
            c.wait = null;
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                switch (top.Current)
                {
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    case WaitForSeconds w: float until = Time.time + w.seconds; c.wait = () => Time.time >= until; return;
                    case WaitUntil w: c.wait = w.predicate; return;
                    case AsyncOperation op: c.wait = () => op.isDone; return;
                    case Coroutine other: c.wait = () => other.done; return;
                    default: return;
                }
            }
            c.done = true;
        }

        /// <summary>
        /// Clones the tree with its components; fields that point into the original's tree point at
        /// the clone's own parts.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            suppress++;
            var clone = Copy(original, map);
            foreach (var component in map.Values.OfType<Component>().Where(c => c is not Transform))
                for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        field.SetValue(component, Remap(field.GetValue(component), map));
            clone.transform.SetParent(parent);
            suppress--;
            if (clone.activeInHierarchy) Changed(clone, true);
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var g = new GameObject(original.name);
            g.SetActive(original.activeSelf);
            map[original] = g;
            map[original.transform] = g.transform;
            var rect = (RectTransform)g.transform;
            rect.anchoredPosition = ((RectTransform)original.transform).anchoredPosition;
            rect.rect = ((RectTransform)original.transform).rect;
            foreach (var component in original.components.Skip(1))
            {
                var copy = component.Copy();
                if (copy is MonoBehaviour b) b.awoken = b.started = false;
                g.Attach(copy);
                map[component] = copy;
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, map).transform.SetParent(g.transform);
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is not IList list || !typeof(Object).IsAssignableFrom(list.GetType().GetElementType() ?? list.GetType().GetGenericArguments().FirstOrDefault())) return value;
            var copy = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(list.GetType(), list);
            for (int i = 0; i < copy.Count; i++) copy[i] = Remap(copy[i], map);
            return copy;
        }

        internal static void Print(string name, string text) => Output.WriteLine(name + ": " + text);

        /// <summary>
        /// Prints the whole scene: active objects, their texts, images, canvas groups, and the screen.
        /// </summary>
        public static void Show()
        {
            Output.WriteLine($"Screen {Screen.width}x{Screen.height} {(Screen.fullScreen ? "fullscreen" : "windowed")}");
            foreach (var root in roots.Where(r => r.activeSelf)) Show(root, "");
        }

        static void Show(GameObject g, string indent)
        {
            var parts = g.components.Select(c => c switch
            {
                TMP_Text t => $"\"{t.text}\" {t.color}",
                Image i => $"image {(i.enabled ? "on" : "off")} fill {i.fillAmount:0.00} {i.color}",
                CanvasGroup cg => $"alpha {cg.alpha:0.00}",
                _ => null
            }).Where(p => p != null);
            Output.WriteLine(indent + g.name + " " + string.Join(" ", parts));
            foreach (var child in g.transform.children.Where(c => c.gameObject.activeSelf)) Show(child.gameObject, indent + "  ");
        }

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            /// <summary>
            /// Runs what was posted before this frame; what that posts runs in the next frame.
            /// </summary>
            internal void Pump()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
