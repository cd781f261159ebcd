// Stand-in for the Unity engine: vectors, rotations, colours and random numbers, on System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b) => N.Vector2.Distance(new N.Vector2(a.x, a.y), new N.Vector2(b.x, b.y));
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        internal N.Vector3 N => new N.Vector3(x, y, z);
        internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public float magnitude => N.Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.N + b.N);
        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.N - b.N);
        public static Vector3 operator *(Vector3 v, float d) => From(v.N * d);
        public static Vector3 operator *(float d, Vector3 v) => From(v.N * d);
        public static Vector3 operator /(Vector3 v, float d) => From(v.N / d);

        // Equal when they are closer than 1e-5, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).N.LengthSquared() < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => N.GetHashCode();

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    /// <summary>
    /// Euler angles are in degrees and applied around z, then x, then y, as in Unity.
    /// </summary>
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        internal Quaternion(N.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        internal N.Quaternion N => new N.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(System.Numerics.Quaternion.Identity);

        public Vector3 eulerAngles
        {
            get
            {
                float pitch = MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f));
                float yaw = MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
                float roll = MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
                return new Vector3(Degrees(pitch), Degrees(yaw), Degrees(roll));
            }
        }

        private static float Degrees(float radians) => (radians * 180f / MathF.PI % 360f + 360f) % 360f;

        public static Quaternion Euler(float x, float y, float z)
        {
            const float toRadians = MathF.PI / 180f;
            return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * toRadians, x * toRadians, z * toRadians));
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        /// <summary>
        /// The rotation that turns the z axis to the given direction with y kept up; a zero
        /// direction gives no rotation.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward == Vector3.zero) return identity;
            float yaw = MathF.Atan2(forward.x, forward.z);
            float pitch = MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z));
            return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(yaw, pitch, 0));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(System.Numerics.Quaternion.Lerp(a.N, b.N, Math.Clamp(t, 0f, 1f)));

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(System.Numerics.Quaternion.Slerp(a.N, b.N, Math.Clamp(t, 0f, 1f)));
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => gray;
        public static Color red => new Color(1f, 0f, 0f, 1f);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public static class Random
    {
        /// <summary>
        /// Range draws from NextDouble, which is below 1, so it never returns max itself, unlike
        /// Unity's float Range, which can.
        /// </summary>
        private static readonly System.Random Source = new System.Random();

        /// <summary>A float between min and max.</summary>
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
    }
}
