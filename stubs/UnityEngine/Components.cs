// Stand-in for Unity: the built-in components and services that the scripts call.
// A body stands on the floor area (Engine.Floor) and falls with gravity off it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unity's deltaTime is the measured length of the last frame; here every frame counts as
        /// exactly 1/60 s, so 60 frames make one second of Time.time.
        /// </summary>
        public const float deltaTime = 1f / 60; // a fixed frame
        internal static int Frame;
        public static float time => Frame * deltaTime;
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> Values = new();
        static HashSet<string> _held = new(), _pressed = new();

        /// <summary>
        /// An axis that was never set gives 0 here, where Unity throws for an axis missing from its
        /// input settings; the value also comes back raw, with none of Unity's smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => Values.GetValueOrDefault(axisName);
        public static bool GetButtonDown(string buttonName) => _pressed.Contains(buttonName); // the frame it turns on

        internal static void NextFrame()
        {
            var held = Values.Where(v => v.Value != 0).Select(v => v.Key).ToHashSet();
            _pressed = held.Except(_held).ToHashSet();
            _held = held;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos // editor drawing: draws nothing here
    {
        public static Color color;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public float mass = 1;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;

        internal void Step()
        {
            velocity *= Mathf.Max(0, 1 - drag * Time.deltaTime);
            if (!Engine.OnFloor(transform.position))
            {
                velocity.y -= 9.81f * Time.deltaTime; // gravity
            }
            var p = transform.position + velocity * Time.deltaTime;
            if (Engine.OnFloor(p) && velocity.y <= 0) // lands on the floor
            {
                p.y = 0;
                velocity.y = 0;
            }
            transform.position = p;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Unity tests colliders; here every live Rigidbody on a masked layer counts as a capsule,
        /// radius 0.5 and 2 high, standing on its position, and the ray is sampled every 0.02
        /// units.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) =>
            Object.FindObjectsOfType<Rigidbody>()
                .Where(r => (layerMask & 1 << r.gameObject.layer) != 0 && Meets(ray, maxDistance, r.transform.position))
                .Select(r => new RaycastHit { transform = r.transform, rigidbody = r }).ToArray();

        static bool Meets(Ray ray, float maxDistance, Vector3 foot) // a capsule, radius 0.5, 2 high
        {
            for (float t = 0; t <= maxDistance; t += 0.02f)
            {
                var q = ray.origin + ray.direction * t;
                if (Vector3.Distance(q, new Vector3(foot.x, Mathf.Clamp(q.y, foot.y + 0.5f, foot.y + 1.5f), foot.z)) <= 0.5f)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public class Camera : Behaviour // orthographic
    {
        public float orthographicSize = 5;
        public float aspect = 16f / 9;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new(p.x / (2 * orthographicSize * aspect) + 0.5f, p.y / (2 * orthographicSize) + 0.5f, p.z);
        }
    }

    public class Animator : Behaviour
    {
        Dictionary<string, float> _floats;

        public void SetFloat(string name, float value) => (_floats ??= new())[name] = value;
        public float GetFloat(string name) => _floats?.GetValueOrDefault(name) ?? 0;
    }

    public class Material(Material source = null) : Object
    {
        readonly Dictionary<string, Color> _colors = source == null ? new() : new(source._colors);

        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.GetValueOrDefault(name);
    }

    public class MeshRenderer : Component
    {
        public Material material;
        public Material sharedMaterial => material;
    }

    public class ParticleSystem : Component
    {
        MinMaxCurve _startRotation;

        public MainModule main => new() { _system = this };

        public struct MainModule
        {
            internal ParticleSystem _system;

            public MinMaxCurve startRotation { get => _system._startRotation; set => _system._startRotation = value; }
        }

        public struct MinMaxCurve(float constant)
        {
            public float constant = constant;
        }
    }

    public class RuntimeInitializeOnLoadMethodAttribute : Attribute;

    public class HideInInspector : Attribute;

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so unlike Unity, adding the component does not add the required
        /// one.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity;
        public Vector3 destination;

        public bool isOnNavMesh => Engine.OnFloor(transform.position);

        internal void Step() // toward the destination, on the floor area
        {
            velocity = Vector3.zero;
            if (enabled && isOnNavMesh)
            {
                var from = transform.position;
                var to = Vector3.MoveTowards(from, new Vector3(destination.x, from.y, destination.z), speed * Time.deltaTime);
                var floor = Engine.Floor;
                to.x = Mathf.Clamp(to.x, floor.x, floor.x + floor.width);
                to.z = Mathf.Clamp(to.z, floor.y, floor.y + floor.height);
                velocity = (to - from) / Time.deltaTime;
                transform.position = to;
            }
        }
    }
}
