// Stand-in of Unity's physics queries: Physics.Raycast against the enabled BoxColliders and
// MeshColliders of active objects (a mesh only on a triangle's front side, the side Cross(b-a, c-a)
// points to; a box only from outside), skipping layer 2 (Ignore Raycast). Other colliders (the
// terrain's) take no rays. The step is in Dynamics.cs.
using System;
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
        /// <summary>
        /// This is always the collider's own transform here; Unity returns the transform of the
        /// attached Rigidbody when the collider has one.
        /// </summary>
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

        /// <summary>Counts components added anywhere, so the collider list is gathered again only after one was.</summary>
        internal static int added;
        static int gathered = -1;
        static Shape[] shapes = new Shape[0];
        static readonly ConditionalWeakTable<Mesh, Grid> grids = new ConditionalWeakTable<Mesh, Grid>();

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
                if (c is BoxCollider box ? HitBox(box, o, d, ref t, ref n) : s.Grid()?.Hit(o, d, ref t, ref n) == true)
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

        /// <summary>A collider, its world-to-local matrix (computed again only when a transform on its
        /// chain changed) and, for a mesh, the grid of its current arrays.</summary>
        class Shape
        {
            public Collider collider;
            public Matrix4x4 toLocal;
            readonly List<Vector3> position = new List<Vector3>(), scale = new List<Vector3>();
            readonly List<Quaternion> rotation = new List<Quaternion>();
            Grid grid;

            public void Update()
            {
                int k = 0;
                bool same = true;
                for (Transform t = collider.transform; t != null; t = t.parent, k++)
                {
                    Vector3 p = t.localPosition, s = t.localScale;
                    Quaternion q = t.localRotation;
                    if (k == position.Count) { position.Add(p); rotation.Add(q); scale.Add(s); same = false; continue; }
                    Vector3 p0 = position[k], s0 = scale[k];
                    Quaternion q0 = rotation[k];
                    if (p.x == p0.x && p.y == p0.y && p.z == p0.z && q.x == q0.x && q.y == q0.y && q.z == q0.z && q.w == q0.w
                        && s.x == s0.x && s.y == s0.y && s.z == s0.z) continue;
                    position[k] = p; rotation[k] = q; scale[k] = s;
                    same = false;
                }
                if (same && k == position.Count) return;
                position.RemoveRange(k, position.Count - k); rotation.RemoveRange(k, rotation.Count - k); scale.RemoveRange(k, scale.Count - k);
                toLocal = collider.transform.worldToLocalMatrix;
            }

            public Grid Grid()
            {
                Mesh mesh = ((MeshCollider)collider).sharedMesh;
                if (mesh == null) return null;
                if (grid == null || grid.vertices != mesh.vertices || grid.triangles != mesh.triangles)
                    if (!grids.TryGetValue(mesh, out grid) || grid.vertices != mesh.vertices || grid.triangles != mesh.triangles)
                        grids.AddOrUpdate(mesh, grid = new Grid(mesh.vertices, mesh.triangles));
                return grid;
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

        /// <summary>A mesh's triangles in its own space, sorted into a uniform grid of cells that a ray
        /// walks through in order (each triangle kept as corner, two edges and the front normal).</summary>
        class Grid
        {
            public readonly Vector3[] vertices;
            public readonly int[] triangles;
            readonly float[] tri;
            readonly int[][] cells;
            readonly float[] min = new float[3], size = new float[3];
            readonly int[] dim = new int[3];
            readonly float cell;

            public Grid(Vector3[] vertices, int[] triangles)
            {
                this.vertices = vertices; this.triangles = triangles;
                int count = triangles.Length / 3;
                tri = new float[count * 12];
                var lo = new float[count * 3];
                var hi = new float[count * 3];
                float[] max = { float.MinValue, float.MinValue, float.MinValue };
                for (int a = 0; a < 3; a++) min[a] = float.MaxValue;
                for (int i = 0; i < count; i++)
                {
                    Vector3 p = vertices[triangles[i * 3]], e1 = vertices[triangles[i * 3 + 1]] - p, e2 = vertices[triangles[i * 3 + 2]] - p;
                    Vector3 n = Vector3.Cross(e1, e2);
                    for (int a = 0; a < 3; a++)
                    {
                        float v0 = At(p, a), v1 = v0 + At(e1, a), v2 = v0 + At(e2, a);
                        tri[i * 12 + a] = v0; tri[i * 12 + 3 + a] = At(e1, a); tri[i * 12 + 6 + a] = At(e2, a); tri[i * 12 + 9 + a] = At(n, a);
                        lo[i * 3 + a] = Mathf.Min(v0, Mathf.Min(v1, v2)); hi[i * 3 + a] = Mathf.Max(v0, Mathf.Max(v1, v2));
                        min[a] = Mathf.Min(min[a], lo[i * 3 + a]); max[a] = Mathf.Max(max[a], hi[i * 3 + a]);
                    }
                }
                if (count == 0) { cells = new int[0][]; return; }
                float largest = 0;
                for (int a = 0; a < 3; a++) largest = Mathf.Max(largest, max[a] - min[a]);
                float pad = largest * 1e-3f + 1e-4f, volume = 1;
                for (int a = 0; a < 3; a++) { min[a] -= pad; size[a] = max[a] + pad - min[a]; volume *= size[a]; }
                // about two triangles a cell
                cell = Mathf.Max(Mathf.Pow(volume / (2f * count), 1f / 3f), largest / 64);
                for (int a = 0; a < 3; a++) dim[a] = Mathf.Max(1, (int)System.Math.Ceiling(size[a] / cell));
                var lists = new List<int>[dim[0] * dim[1] * dim[2]];
                for (int i = 0; i < count; i++)
                {
                    int[] c0 = new int[3], c1 = new int[3];
                    for (int a = 0; a < 3; a++) { c0[a] = Cell(lo[i * 3 + a], a); c1[a] = Cell(hi[i * 3 + a], a); }
                    for (int x = c0[0]; x <= c1[0]; x++)
                        for (int y = c0[1]; y <= c1[1]; y++)
                            for (int z = c0[2]; z <= c1[2]; z++)
                                (lists[(z * dim[1] + y) * dim[0] + x] ??= new List<int>()).Add(i);
                }
                cells = lists.Select(l => l?.ToArray()).ToArray();
            }

            int Cell(float v, int a) => Mathf.Clamp((int)((v - min[a]) / cell), 0, dim[a] - 1);

            public bool Hit(Vector3 origin, Vector3 dir, ref float best, ref Vector3 normal)
            {
                if (cells.Length == 0) return false;
                float ox = origin.x, oy = origin.y, oz = origin.z, dx = dir.x, dy = dir.y, dz = dir.z;
                Span<float> o = stackalloc float[] { ox, oy, oz }, d = stackalloc float[] { dx, dy, dz };
                // enter the grid's box
                float near = 0, far = best;
                for (int a = 0; a < 3; a++)
                {
                    if (d[a] == 0) { if (o[a] < min[a] || o[a] > min[a] + size[a]) return false; continue; }
                    float t0 = (min[a] - o[a]) / d[a], t1 = (min[a] + size[a] - o[a]) / d[a];
                    near = Mathf.Max(near, Mathf.Min(t0, t1));
                    far = Mathf.Min(far, Mathf.Max(t0, t1));
                }
                if (near > far) return false;
                // walk the cells along the ray (Amanatides and Woo)
                Span<int> c = stackalloc int[3], step = stackalloc int[3];
                Span<float> next = stackalloc float[3], delta = stackalloc float[3];
                for (int a = 0; a < 3; a++)
                {
                    c[a] = Cell(o[a] + d[a] * near, a);
                    step[a] = d[a] > 0 ? 1 : -1;
                    delta[a] = d[a] == 0 ? float.PositiveInfinity : cell / Mathf.Abs(d[a]);
                    next[a] = d[a] == 0 ? float.PositiveInfinity : (min[a] + (c[a] + (d[a] > 0 ? 1 : 0)) * cell - o[a]) / d[a];
                }
                bool found = false;
                float[] tri = this.tri;
                while (true)
                {
                    int[] list = cells[(c[2] * dim[1] + c[1]) * dim[0] + c[0]];
                    if (list != null)
                        foreach (int i in list)
                        {
                            // Moller-Trumbore, front side only: the ray runs against the normal
                            int k = i * 12;
                            if (dx * tri[k + 9] + dy * tri[k + 10] + dz * tri[k + 11] >= 0) continue;
                            float e1x = tri[k + 3], e1y = tri[k + 4], e1z = tri[k + 5], e2x = tri[k + 6], e2y = tri[k + 7], e2z = tri[k + 8];
                            float px = dy * e2z - dz * e2y, py = dz * e2x - dx * e2z, pz = dx * e2y - dy * e2x;
                            float det = e1x * px + e1y * py + e1z * pz;
                            float sx = ox - tri[k], sy = oy - tri[k + 1], sz = oz - tri[k + 2];
                            float u = (sx * px + sy * py + sz * pz) / det;
                            if (u < 0 || u > 1) continue;
                            float qx = sy * e1z - sz * e1y, qy = sz * e1x - sx * e1z, qz = sx * e1y - sy * e1x;
                            float v = (dx * qx + dy * qy + dz * qz) / det;
                            if (v < 0 || u + v > 1) continue;
                            float t = (e2x * qx + e2y * qy + e2z * qz) / det;
                            if (t < 0 || t > best) continue;
                            best = t;
                            normal = new Vector3(tri[k + 9], tri[k + 10], tri[k + 11]);
                            found = true;
                        }
                    int axis = next[0] < next[1] ? (next[0] < next[2] ? 0 : 2) : (next[1] < next[2] ? 1 : 2);
                    // a hit inside this cell is the nearest; past the box or the best hit, stop
                    if (next[axis] > Mathf.Min(far, best)) return found;
                    c[axis] += step[axis];
                    if (c[axis] < 0 || c[axis] >= dim[axis]) return found;
                    next[axis] += delta[axis];
                }
            }
        }
    }
}
