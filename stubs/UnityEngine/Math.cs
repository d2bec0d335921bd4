// Stand-in for Unity: the maths types that the scripts use, in Unity's conventions (y up, degrees).
using System;

namespace UnityEngine
{
    public struct Vector3(float x, float y, float z)
    {
        public float x = x, y = y, z = z;

        public static Vector3 up => new(0, 1, 0);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 left => new(-1, 0, 0);
        public static Vector3 forward => new(0, 0, 1);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 zero => new(0, 0, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public void Normalize()
        {
            this = normalized;
        }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static float Angle(Vector3 from, Vector3 to) // 0 for a zero vector
        {
            var d = from.magnitude * to.magnitude;
            return d < 1e-15f ? 0 : MathF.Acos(Mathf.Clamp((from.x * to.x + from.y * to.y + from.z * to.z) / d, -1, 1)) / Mathf.Deg2Rad;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            // With current equal to target and a negative delta this divides by zero here; Unity
            // returns target.
            return d.magnitude <= maxDistanceDelta ? target : current + d / d.magnitude * maxDistanceDelta;
        }
    }

    public struct Vector2(float x, float y)
    {
        public float x = x, y = y;
    }

    public struct Quaternion(float x, float y, float z, float w)
    {
        public float x = x, y = y, z = z, w = w;

        public static Quaternion identity => new(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var a = axis.normalized * MathF.Sin(angle * Mathf.Deg2Rad / 2);
            return new(a.x, a.y, a.z, MathF.Cos(angle * Mathf.Deg2Rad / 2));
        }

        public static Quaternion Euler(Vector3 e) => // z first, then x, then y, as in Unity
            AngleAxis(e.y, Vector3.up) * AngleAxis(e.x, new(1, 0, 0)) * AngleAxis(e.z, Vector3.forward);

        public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

        public Vector3 eulerAngles => new(
            Deg(MathF.Asin(Mathf.Clamp(2 * (w * x - y * z), -1, 1))),
            Deg(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
            Deg(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

        static float Deg(float rad) => (rad / Mathf.Deg2Rad + 360) % 360; // 0..360 as in Unity

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
    }

    public struct Rect(float x, float y, float width, float height)
    {
        public float x = x, y = y, width = width, height = height;

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new(xmin, ymin, xmax - xmin, ymax - ymin);
        public Vector2 center => new(x + width / 2, y + height / 2);
    }

    public struct Color(float r, float g, float b, float a = 1)
    {
        public float r = r, g = g, b = b, a = a;

        public static Color red => new(1, 0, 0);
        public static Color green => new(0, 1, 0);
        public static Color blue => new(0, 0, 1);
        public static Color yellow => new(1, 0.92f, 0.016f);
        public static Color magenta => new(1, 0, 1);
    }

    public struct LayerMask
    {
        public int value;
        /// <summary>
        /// All names start null in this stub, so NameToLayer finds nothing until the host sets
        /// them; Unity names layer 0 "Default".
        /// </summary>
        public static readonly string[] Names = new string[32]; // set by the host

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
    }

    public struct Ray(Vector3 origin, Vector3 direction)
    {
        public Vector3 origin = origin, direction = direction.normalized;
    }

    public struct RaycastHit
    {
        public Transform transform;
        public Rigidbody rigidbody;
    }
}
