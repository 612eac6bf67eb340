// Stand-in for the Unity engine (renderers, materials, camera, colliders, raycasts): Unity is not on
// this machine, so this plain version lets the project's scripts run. Nothing is drawn; bounds come
// from the transform (a unit box scaled by lossyScale). Not a rebuild of Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        internal Vector3 min => center - size / 2;
        internal Vector3 max => center + size / 2;
        internal static Bounds Of(Transform t) { var s = t.lossyScale; return new Bounds(t.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))); }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public int renderQueue = 2000;
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        public Material[] materials { get => m_Materials; set => m_Materials = value; }
        public Material material { get => m_Materials.FirstOrDefault(); set => m_Materials = new[] { value }; }
        public Bounds bounds => Bounds.Of(transform);
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        /// <summary>
        /// Internal here, so scripts cannot read it; Unity's RaycastHit exposes distance publicly.
        /// </summary>
        internal float distance;
    }

    /// <summary>An orthographic camera: orthographicSize is half the screen height in world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// Takes any camera on an active object, with no check of the MainCamera tag that Unity's
        /// Camera.main requires.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        public Ray ScreenPointToRay(Vector3 position)
        {
            // Always orthographic, and the ray starts on the camera's own plane rather than at
            // Unity's near clip plane.
            float unit = 2 * orthographicSize / Screen.height;
            var offset = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit);
            return new Ray(transform.position + transform.rotation * offset, transform.rotation * Vector3.forward);
        }
    }

    public class Collider : Component
    {
        public Bounds bounds => Bounds.Of(transform);
    }

    public class Collider2D : Component
    {
        public Bounds bounds => Bounds.Of(transform);
    }

    public static class Physics
    {
        /// <summary>The nearest collider whose world bounds the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            hitInfo.distance = float.MaxValue;
            // Every collider on an active object counts. A ray starting inside a box hits it at
            // distance 0, whereas Unity's Raycast skips colliders that contain the origin.
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                float near = 0, far = float.MaxValue;
                Vector3 min = c.bounds.min, max = c.bounds.max;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                    float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                    float lo = axis == 0 ? min.x : axis == 1 ? min.y : min.z, hi = axis == 0 ? max.x : axis == 1 ? max.y : max.z;
                    if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) far = -1; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near < hitInfo.distance)
                {
                    hitInfo.collider = c;
                    hitInfo.distance = near;
                }
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>OnTriggerEnter2D reaches both objects when two 2D colliders' bounds come to overlap.</summary>
    internal static class Physics2D
    {
        /// <summary>
        /// Any overlapping pair gets OnTriggerEnter2D without Unity's need for a trigger collider
        /// and a Rigidbody2D, and no exit or stay messages are ever sent.
        /// </summary>
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Step()
        {
            var colliders = Object.FindObjectsOfType<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Bounds a = colliders[i].bounds, b = colliders[j].bounds;
                    if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y) continue;
                    now.Add((colliders[i], colliders[j]));
                    if (touching.Contains((colliders[i], colliders[j]))) continue;
                    colliders[i].gameObject.Send("OnTriggerEnter2D", colliders[j]);
                    colliders[j].gameObject.Send("OnTriggerEnter2D", colliders[i]);
                }
            touching = now;
        }
    }
}
