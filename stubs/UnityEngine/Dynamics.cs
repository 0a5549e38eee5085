// Stand-in of Unity's physics step, plain: rigidbodies integrated once a frame (semi-implicit
// Euler, gravity, drag, constraints; inertia taken as the mass), OnTriggerEnter when a body's
// centre moves into a trigger box, OnCollisionEnter when two box colliders start to overlap.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    static class Dynamics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() => touching.Clear();

        internal static void Step()
        {
            float dt = Engine.FrameTime;
            var bodies = Engine.Objects.Where(g => g.active).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
            var triggers = Colliders().Where(c => c.isTrigger).ToList();
            foreach (var body in bodies)
            {
                Vector3 before = body.position;
                if (!body.isKinematic)
                {
                    Vector3 v = body.velocity + (body.force / body.mass + (body.useGravity ? Physics.gravity : Vector3.zero)) * dt;
                    v *= Mathf.Clamp01(1 - body.drag * dt);
                    Vector3 w = body.angularVelocity + body.torque / body.mass * dt;
                    w *= Mathf.Clamp01(1 - body.angularDrag * dt);
                    var c = body.constraints;
                    if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
                    if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
                    if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
                    if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
                    if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
                    if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
                    body.velocity = v;
                    body.angularVelocity = w;
                    body.position += v * dt;
                    if (w.sqrMagnitude > 0) body.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * body.rotation;
                }
                body.force = body.torque = Vector3.zero;
                foreach (var own in body.gameObject.GetComponents<Collider>().Where(c => c.enabled && !c.isTrigger))
                    foreach (var trigger in triggers)
                        if (trigger.gameObject != body.gameObject && trigger is BoxCollider box
                            && !Inside(box, before) && SegmentHits(box, before, body.position))
                        {
                            trigger.gameObject.SendMessage("OnTriggerEnter", own);
                            body.gameObject.SendMessage("OnTriggerEnter", trigger);
                        }
            }
            Collide(bodies);
        }

        static IEnumerable<Collider> Colliders() =>
            Engine.Objects.Where(g => g.active).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled);

        static void Collide(List<Rigidbody> bodies)
        {
            var boxes = Colliders().OfType<BoxCollider>().Where(b => !b.isTrigger).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var body in bodies)
                foreach (var a in body.gameObject.GetComponents<BoxCollider>().Where(b => b.enabled && !b.isTrigger))
                    foreach (var b in boxes)
                    {
                        if (b.gameObject == a.gameObject || now.Contains((b, a)) || !Overlap(a, b)) continue;
                        now.Add((a, b));
                        if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                        Rigidbody other = b.gameObject.GetComponent<Rigidbody>();
                        Vector3 impact = (body.velocity - (other != null ? other.velocity : Vector3.zero)) * body.mass;
                        a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b, impactForceSum = impact });
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a, impactForceSum = impact });
                    }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>A point in the box's own space, where the box spans -0.5..0.5 on each axis.</summary>
        static Vector3 Local(BoxCollider box, Vector3 world)
        {
            Vector3 p = box.transform.worldToLocalMatrix.MultiplyPoint3x4(world) - box.center;
            return new Vector3(p.x / box.size.x, p.y / box.size.y, p.z / box.size.z);
        }

        static bool Inside(BoxCollider box, Vector3 world)
        {
            Vector3 p = Local(box, world);
            return Mathf.Abs(p.x) <= 0.5f && Mathf.Abs(p.y) <= 0.5f && Mathf.Abs(p.z) <= 0.5f;
        }

        /// <summary>Whether the segment from a to b meets the box (slab test in the box's space).</summary>
        static bool SegmentHits(BoxCollider box, Vector3 a, Vector3 b)
        {
            Vector3 p = Local(box, a), d = Local(box, b) - p;
            float t0 = 0, t1 = 1;
            for (int i = 0; i < 3; i++)
            {
                float o = i == 0 ? p.x : i == 1 ? p.y : p.z, v = i == 0 ? d.x : i == 1 ? d.y : d.z;
                if (Mathf.Abs(v) < 1e-9f) { if (Mathf.Abs(o) > 0.5f) return false; continue; }
                float ta = (-0.5f - o) / v, tb = (0.5f - o) / v;
                t0 = Mathf.Max(t0, Mathf.Min(ta, tb));
                t1 = Mathf.Min(t1, Mathf.Max(ta, tb));
                if (t0 > t1) return false;
            }
            return true;
        }

        /// <summary>Oriented boxes overlap unless one of their 15 separating axes parts them.</summary>
        static bool Overlap(BoxCollider a, BoxCollider b)
        {
            Vector3[] ca = Corners(a), cb = Corners(b);
            Vector3[] ea = { a.transform.right, a.transform.up, a.transform.forward };
            Vector3[] eb = { b.transform.right, b.transform.up, b.transform.forward };
            var axes = ea.Concat(eb).Concat(ea.SelectMany(x => eb.Select(y => Vector3.Cross(x, y))));
            foreach (var axis in axes)
            {
                if (axis.sqrMagnitude < 1e-8f) continue;
                float minA = ca.Min(c => Vector3.Dot(c, axis)), maxA = ca.Max(c => Vector3.Dot(c, axis));
                float minB = cb.Min(c => Vector3.Dot(c, axis)), maxB = cb.Max(c => Vector3.Dot(c, axis));
                if (maxA < minB || maxB < minA) return false;
            }
            return true;
        }

        static Vector3[] Corners(BoxCollider box)
        {
            var m = box.transform.localToWorldMatrix;
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = m.MultiplyPoint3x4(box.center + new Vector3(
                    ((i & 1) == 0 ? -0.5f : 0.5f) * box.size.x, ((i & 2) == 0 ? -0.5f : 0.5f) * box.size.y, ((i & 4) == 0 ? -0.5f : 0.5f) * box.size.z));
            return corners;
        }
    }
}
