// Stand-in for Unity: objects, components, the frame loop and scenes, as far as the scripts use them.
// A prefab is an inactive GameObject; Instantiate makes a live copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        public static implicit operator bool(Object o) => !(o is null || o._destroyed);
        internal Object Shallow() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) => Engine.ToDestroy.Add(obj); // at the end of the frame

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(g => g.IsLive).SelectMany(g => g.Components).OfType<T>().ToArray();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Engine.Copy(original, null, position, rotation);

        /// <summary>
        /// instantiateInWorldSpace is ignored: the copy always takes the original's stored position
        /// and rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace) =>
            Engine.Copy(original, parent, original.transform.position, original.transform.rotation);
    }

    public class GameObject : Object
    {
        public int layer;
        public Transform transform;
        public bool activeSelf = true;
        internal List<Component> Components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        internal bool IsLive => activeSelf && !_destroyed && (transform.parent?.gameObject.IsLive ?? true);

        /// <summary>
        /// Only the flag changes; unlike Unity, no OnEnable or OnDisable is called on the
        /// components.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Unlike Unity, no Awake is called; OnEnable is called only if the object is already live.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            Components.Add(c);
            if (transform != null && IsLive)
            {
                Engine.Call(c, "OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => // "/Name": a root
            g.IsLive && g.name == name.TrimStart('/') && (name[0] != '/' || g.transform.parent is null));

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            var found = false;
            foreach (var c in Components.ToList())
            {
                var m = c.GetType().GetMethod(methodName, Engine.AnyMember);
                found |= m != null;
                m?.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
            {
                throw new MissingMethodException(methodName);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => // itself first
            GetComponent<T>() ?? transform.Children.Select(t => t.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
    }

    public class Transform : Component
    {
        public Vector3 position; // world position; no parent matrices
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent;

        public Quaternion localRotation { get => rotation; set => rotation = value; }

        public Vector3 forward => rotation * Vector3.forward;

        internal IEnumerable<Transform> Children => Engine.Objects.Where(g => g.transform.parent == this).Select(g => g.transform);

        public Transform FindChild(string name) => Children.FirstOrDefault(t => t.gameObject.name == name);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { Owner = this, Routine = routine };
            Engine.Coroutines.Add(c);
            Engine.Resume(c); // runs to its first yield at once
            return c;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal float ResumeAt;
    }

    public class WaitForSeconds(float seconds)
    {
        internal float Seconds = seconds;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    // ------------
    // The host's side: settings, scenes and the player loop
    // ------------
    public static class Engine
    {
        internal const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public static readonly List<GameObject> Objects = new(); // scene objects and prefabs
        public static readonly Dictionary<string, Action> Scenes = new(); // scene builders
        public static Rect Floor; // the floor area (x, z) at height 0
        internal static readonly List<Object> ToDestroy = new();
        internal static readonly List<Coroutine> Coroutines = new();
        internal static readonly List<(string Name, bool Additive)> ToLoad = new();

        public static void SetInput(string axisName, float value) => Input.Values[axisName] = value; // stays until set again

        internal static bool OnFloor(Vector3 p) =>
            p.y > -0.5f && p.y < 0.01f && p.x >= Floor.x && p.x <= Floor.x + Floor.width && p.z >= Floor.y && p.z <= Floor.y + Floor.height;

        public static void Start(Assembly game) // calls each [RuntimeInitializeOnLoadMethod]
        {
            Input.Values.Clear();
            foreach (var m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                {
                    m.Invoke(null, null);
                }
            }
            EndFrame();
        }

        public static void Frame()
        {
            Time.Frame++;
            Input.NextFrame();
            var components = Object.FindObjectsOfType<Component>();
            components.OfType<Rigidbody>().ToList().ForEach(r => r.Step());
            components.OfType<AI.NavMeshAgent>().ToList().ForEach(a => a.Step());
            var behaviours = components.OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b._started))
            {
                b._started = true;
                Call(b, "Start");
            }
            behaviours.ForEach(b => Call(b, "Update"));
            Coroutines.Where(c => c.ResumeAt <= Time.time).ToList().ForEach(Resume);
            behaviours.ForEach(b => Call(b, "LateUpdate"));
            EndFrame();
        }

        internal static void Call(Component c, string method)
        {
            if (c is Behaviour b && b.enabled && !b._destroyed)
            {
                c.GetType().GetMethod(method, AnyMember, Type.EmptyTypes)?.Invoke(c, null);
            }
        }

        internal static void Resume(Coroutine c)
        {
            if (c.Owner._destroyed || !c.Routine.MoveNext())
            {
                Coroutines.Remove(c);
                return;
            }
            c.ResumeAt = Time.time + ((c.Routine.Current as WaitForSeconds)?.Seconds ?? 0);
        }

        static void EndFrame()
        {
            ToDestroy.ToList().ForEach(Kill);
            ToDestroy.Clear();
            foreach (var (name, additive) in ToLoad.ToList())
            {
                if (!additive) // a single load first destroys every scene object
                {
                    // Inactive roots survive, which is how the inactive prefabs outlive a reload;
                    // Unity unloads a scene's inactive objects too.
                    Objects.Where(g => g.activeSelf && g.transform.parent is null).ToList().ForEach(Kill);
                }
                Scenes[name]();
            }
            ToLoad.Clear();
        }

        static void Kill(Object o)
        {
            o._destroyed = true;
            if (o is GameObject g)
            {
                g.transform.Children.ToList().ForEach(t => Kill(t.gameObject));
                g.Components.ForEach(c => c._destroyed = true);
                Objects.Remove(g);
            }
            else if (o is Component c)
            {
                c.gameObject.Components.Remove(c);
            }
        }

        internal static GameObject Copy(GameObject original, Transform parent, Vector3 position, Quaternion rotation)
        {
            var first = Objects.Count;
            var copy = Clone(original, parent);
            copy.activeSelf = true;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Objects.Skip(first).SelectMany(g => g.Components).ToList().ForEach(c => Call(c, "OnEnable"));
            return copy;
        }

        /// <summary>
        /// Fields are copied as they stand, so a field that refers into the original's hierarchy
        /// still refers there, where Unity's Instantiate would point it at the matching part of the
        /// copy.
        /// </summary>
        static GameObject Clone(GameObject original, Transform parent) // with field values
        {
            var copy = (GameObject)original.Shallow();
            var children = original.transform.Children.ToList();
            copy.Components = original.Components.Select(c => (Component)c.Shallow()).ToList();
            copy.Components.ForEach(c => c.gameObject = copy);
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.parent = parent;
            Objects.Add(copy);
            children.ForEach(t => Clone(t.gameObject, copy.transform));
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => // at the end of the frame
            Engine.ToLoad.Add((sceneName, mode == LoadSceneMode.Additive));
    }
}
