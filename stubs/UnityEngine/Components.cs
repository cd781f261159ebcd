// Stand-in for the Unity engine: built-in components, physics, gizmos, curves and inspector attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> _bools;

        public void SetBool(string name, bool value) => (_bools ??= new Dictionary<string, bool>())[name] = value;
    }

    public class Material
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Collider : Component
    {
    }

    public static class Physics
    {
        /// <summary>The colliders of the scene whose object lies within the radius.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            // Only each object's position is tested against the radius, unlike Unity, which tests
            // the colliders' shapes.
            return Engine.LiveObjects()
                .Where(o => Vector3.Distance(o.transform.position, position) <= radius)
                .SelectMany(o => o.components.OfType<Collider>())
                .ToArray();
        }
    }

    /// <summary>Draws in the editor's scene view; there is no editor here, so nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Interpolates its keys linearly and holds the end values outside them.</summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys) => _keys = keys.OrderBy(k => k.time).ToArray();

        public float Evaluate(float time)
        {
            if (time <= _keys[0].time) return _keys[0].value;
            for (int i = 1; i < _keys.Length; i++)
            {
                if (time < _keys[i].time)
                {
                    Keyframe a = _keys[i - 1], b = _keys[i];
                    // Interpolation here is linear, unlike Unity, which follows the keys'
                    // tangents; with Unity's default flat tangents, a curve from (0, 0) to (1, 1)
                    // eases in and out instead of running straight.
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HideInInspectorAttribute : Attribute
    {
    }

    public class SelectionBaseAttribute : Attribute
    {
    }
}
