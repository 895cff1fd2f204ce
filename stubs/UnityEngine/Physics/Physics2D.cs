// Stand-in for Unity's 2D physics queries: Physics2D.Raycast/OverlapCircleNonAlloc over BoxCollider2Ds, RaycastHit2D, LayerMask.
using System.Collections.Generic;
using UnityEngine.Host;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

        public static int NameToLayer(string layerName)
        {
            string[] names = Engine.LayerNames;
            for (int i = 0; i < names.Length; i++)
                if (names[i] == layerName && !string.IsNullOrEmpty(layerName))
                    return i;
            return -1;
        }

        public static string LayerToName(int layer)
        {
            string[] names = Engine.LayerNames;
            return layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        // The collider's rectangle in world space: its object's world position and scale, rotation ignored.
        internal virtual bool Bounds(out Vector2 min, out Vector2 max)
        {
            // Only BoxCollider2D overrides this, so no other Collider2D ever matches a query in
            // this stub, unlike Unity, where every collider shape can be hit.
            min = max = Vector2.zero;
            return false;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Bounds(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 p = transform.position;
            Vector2 center = new Vector2(p.x + offset.x * scale.x, p.y + offset.y * scale.y);
            Vector2 half = new Vector2(Mathf.Abs(size.x * scale.x) / 2f, Mathf.Abs(size.y * scale.y) / 2f);
            min = center - half;
            max = center + half;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        /// <summary>
        /// Always null here, even when the collider's object has a Rigidbody2D, unlike Unity, which
        /// gives the body the collider is attached to.
        /// </summary>
        public Rigidbody2D rigidbody { get { return null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Rigidbody2D : Component { }

    public static class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Enabled colliders of active objects in the mask that pass the test, nearest the camera (smallest z) first.
        private static List<Collider2D> Query(int layerMask, System.Func<Vector2, Vector2, bool> test)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (GameObject go in Engine.AllObjects)
            {
                if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Collider2D collider in go.GetComponents<Collider2D>())
                {
                    Vector2 min, max;
                    if (collider.enabled && collider.Bounds(out min, out max) && test(min, max))
                        hits.Add(collider);
                }
            }
            List<Collider2D> sorted = new List<Collider2D>(hits);
            sorted.Sort((a, b) =>
            {
                int byZ = a.transform.position.z.CompareTo(b.transform.position.z);
                if (byZ != 0) return byZ;
                int byLayer = b.gameObject.layer.CompareTo(a.gameObject.layer);
                return byLayer != 0 ? byLayer : hits.IndexOf(a).CompareTo(hits.IndexOf(b));
            });
            return sorted;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Only the query the scripts make: a zero direction tests the point itself.
            List<Collider2D> hits = Query(layerMask, (min, max) => origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y);
            return hits.Count == 0 ? new RaycastHit2D() : new RaycastHit2D { collider = hits[0], point = origin };
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(point, Vector2.zero, 0f, layerMask).collider;
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            List<Collider2D> hits = Query(layerMask, (min, max) =>
            {
                float dx = point.x - Mathf.Clamp(point.x, min.x, max.x);
                float dy = point.y - Mathf.Clamp(point.y, min.y, max.y);
                return dx * dx + dy * dy <= radius * radius;
            });
            int count = Mathf.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
                results[i] = hits[i];
            return count;
        }
    }
}
