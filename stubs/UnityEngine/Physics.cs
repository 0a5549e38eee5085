// Stand-in of Unity's physics queries: Physics.Raycast against the enabled BoxColliders and
// MeshColliders of active objects (a mesh only on a triangle's front side, the side Cross(b-a, c-a)
// points to; a box only from outside), skipping layer 2 (Ignore Raycast). Other colliders (the
// terrain's) take no rays. The step is in Dynamics.cs.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        /// <summary>Counts components added anywhere, so the collider list is gathered again only after one was.</summary>
        internal static int added;
        static int gathered = -1;
        static Shape[] shapes = new Shape[0];
        static readonly ConditionalWeakTable<Mesh, Bvh> trees = new ConditionalWeakTable<Mesh, Bvh>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
            Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            if (gathered != added)
            {
                shapes = Engine.sceneObjects.SelectMany(g => g.components).Where(c => c is BoxCollider || c is MeshCollider)
                    .Select(c => new Shape { collider = (Collider)c }).ToArray();
                gathered = added;
            }
            float best = distance;
            Shape hit = null;
            Vector3 localNormal = Vector3.zero;
            foreach (var s in shapes)
            {
                Collider c = s.collider;
                if (c.destroyed || !c.enabled || c.gameObject.layer == 2 || !c.gameObject.active) continue;
                s.Update();
                Vector3 o = s.toLocal.MultiplyPoint3x4(ray.origin), d = s.toLocal.MultiplyVector(ray.direction);
                float t = best;
                Vector3 n = Vector3.zero;
                if (c is BoxCollider box ? HitBox(box, o, d, ref t, ref n) : HitMesh(((MeshCollider)c).sharedMesh, o, d, ref t, ref n))
                {
                    best = t; hit = s; localNormal = n;
                }
            }
            if (hit == null) return false;
            // a normal goes to world space by the inverse transpose of the transform
            Matrix4x4 w = hit.toLocal;
            Vector3 normal = new Vector3(
                w.m00 * localNormal.x + w.m10 * localNormal.y + w.m20 * localNormal.z,
                w.m01 * localNormal.x + w.m11 * localNormal.y + w.m21 * localNormal.z,
                w.m02 * localNormal.x + w.m12 * localNormal.y + w.m22 * localNormal.z);
            hitInfo = new RaycastHit { point = ray.origin + ray.direction * best, distance = best, normal = normal.normalized, collider = hit.collider };
            return true;
        }

        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        /// <summary>A collider and its world-to-local matrix, computed again only when a transform on its chain changed.</summary>
        class Shape
        {
            public Collider collider;
            public Matrix4x4 toLocal;
            readonly List<float> pose = new List<float>();
            int k;
            bool same;

            public void Update()
            {
                k = 0;
                same = true;
                for (Transform t = collider.transform; t != null; t = t.parent)
                {
                    Vector3 p = t.localPosition, s = t.localScale;
                    Quaternion q = t.localRotation;
                    Keep(p.x); Keep(p.y); Keep(p.z); Keep(q.x); Keep(q.y); Keep(q.z); Keep(q.w); Keep(s.x); Keep(s.y); Keep(s.z);
                }
                if (same && k == pose.Count) return;
                pose.RemoveRange(k, pose.Count - k);
                toLocal = collider.transform.worldToLocalMatrix;
            }

            void Keep(float f)
            {
                if (k < pose.Count) { same &= pose[k] == f; pose[k] = f; }
                else { same = false; pose.Add(f); }
                k++;
            }
        }

        /// <summary>Slab test from outside the box: the entry distance and the face's outward normal.</summary>
        static bool HitBox(BoxCollider box, Vector3 o, Vector3 d, ref float best, ref Vector3 normal)
        {
            Vector3 min = box.center - box.size * 0.5f, max = box.center + box.size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = At(o, i), di = At(d, i), lo = At(min, i), hi = At(max, i);
                if (di == 0) { if (oi < lo || oi > hi) return false; continue; }
                float a = (lo - oi) / di, b = (hi - oi) / di;
                if (a > b) (a, b) = (b, a);
                if (a > near) { near = a; axis = i; }
                far = Mathf.Min(far, b);
            }
            if (near < 0 || near > far || near > best) return false;
            best = near;
            float side = At(d, axis) > 0 ? -1 : 1;
            normal = new Vector3(axis == 0 ? side : 0, axis == 1 ? side : 0, axis == 2 ? side : 0);
            return true;
        }

        static bool HitMesh(Mesh mesh, Vector3 o, Vector3 d, ref float best, ref Vector3 normal)
        {
            if (mesh == null) return false;
            if (!trees.TryGetValue(mesh, out Bvh tree) || tree.vertices != mesh.vertices || tree.triangles != mesh.triangles)
                trees.AddOrUpdate(mesh, tree = new Bvh(mesh.vertices, mesh.triangles));
            return tree.Hit(0, new[] { o.x, o.y, o.z }, d, new[] { 1 / d.x, 1 / d.y, 1 / d.z }, o, ref best, ref normal);
        }

        /// <summary>A bounding-volume tree over a mesh's triangles, in the mesh's own space: node n spans
        /// bounds[6n..6n+5] (min xyz, max xyz); an inner node's children are left[n] and left[n]+1.</summary>
        class Bvh
        {
            public readonly Vector3[] vertices;
            public readonly int[] triangles;
            readonly int[] order;
            readonly List<float> bounds = new List<float>();
            readonly List<int> left = new List<int>(), start = new List<int>(), count = new List<int>();

            public Bvh(Vector3[] vertices, int[] triangles)
            {
                this.vertices = vertices; this.triangles = triangles;
                order = Enumerable.Range(0, triangles.Length / 3).ToArray();
                Build(New(0, order.Length));
            }

            Vector3 Corner(int tri, int k) => vertices[triangles[tri * 3 + k]];

            int New(int first, int n)
            {
                start.Add(first); count.Add(n); left.Add(-1);
                var box = new float[] { float.MaxValue, float.MaxValue, float.MaxValue, float.MinValue, float.MinValue, float.MinValue };
                for (int i = first; i < first + n; i++)
                    for (int k = 0; k < 3; k++)
                        for (int a = 0; a < 3; a++)
                        {
                            float v = At(Corner(order[i], k), a);
                            box[a] = Mathf.Min(box[a], v); box[a + 3] = Mathf.Max(box[a + 3], v);
                        }
                bounds.AddRange(box);
                return start.Count - 1;
            }

            void Build(int node)
            {
                int first = start[node], n = count[node];
                if (n <= 4) return;
                int b = node * 6, axis = 0;
                for (int a = 1; a < 3; a++) if (bounds[b + a + 3] - bounds[b + a] > bounds[b + axis + 3] - bounds[b + axis]) axis = a;
                float[] keys = new float[n];
                for (int i = 0; i < n; i++) keys[i] = At(Corner(order[first + i], 0) + Corner(order[first + i], 1) + Corner(order[first + i], 2), axis);
                System.Array.Sort(keys, order, first, n);
                int l = New(first, n / 2);
                New(first + n / 2, n - n / 2);
                left[node] = l;
                Build(l);
                Build(l + 1);
            }

            public bool Hit(int node, float[] o, Vector3 d, float[] inv, Vector3 origin, ref float best, ref Vector3 normal)
            {
                float near = 0, far = best;
                for (int i = 0; i < 3; i++)
                {
                    float a = (bounds[node * 6 + i] - o[i]) * inv[i], b = (bounds[node * 6 + i + 3] - o[i]) * inv[i];
                    if (float.IsNaN(a) || float.IsNaN(b)) continue;
                    near = Mathf.Max(near, Mathf.Min(a, b));
                    far = Mathf.Min(far, Mathf.Max(a, b));
                }
                if (near > far) return false;
                if (left[node] >= 0)
                    return Hit(left[node], o, d, inv, origin, ref best, ref normal) | Hit(left[node] + 1, o, d, inv, origin, ref best, ref normal);
                bool found = false;
                for (int i = start[node]; i < start[node] + count[node]; i++)
                {
                    // Moller-Trumbore; det > 0 only when the ray meets the front side
                    Vector3 p0 = Corner(order[i], 0), e1 = Corner(order[i], 1) - p0, e2 = Corner(order[i], 2) - p0;
                    Vector3 p = Vector3.Cross(d, e2);
                    float det = Vector3.Dot(e1, p);
                    if (det <= 1e-12f) continue;
                    Vector3 s = origin - p0, q = Vector3.Cross(s, e1);
                    float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(d, q) / det, t = Vector3.Dot(e2, q) / det;
                    if (u < 0 || v < 0 || u + v > 1 || t < 0 || t > best) continue;
                    best = t;
                    normal = Vector3.Cross(e1, e2);
                    found = true;
                }
                return found;
            }
        }
    }
}
