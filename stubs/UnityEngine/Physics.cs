// Stand-in of the Unity engine (not the engine): box colliders, raycasts and rigidbodies moved by their
// forces each frame, with drag and no gravity.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        // The box around the object's position: its size times the object's scale.
        internal Vector3 half => Vector3.Scale(transform.lossyScale, ((BoxCollider)this).size) * 0.5f;

        // The world-aligned box around it, were it at position.
        internal bool Overlaps(Collider other, Vector3 position)
        {
            Vector3 a = Extent(), b = other.Extent(), d = position - other.transform.position;
            const float touch = 0.001f;
            return Math.Abs(d.x) < a.x + b.x - touch && Math.Abs(d.y) < a.y + b.y - touch && Math.Abs(d.z) < a.z + b.z - touch;
        }

        Vector3 Extent()
        {
            Vector3 h = half, x = transform.rotation * new Vector3(h.x, 0, 0), y = transform.rotation * new Vector3(0, h.y, 0), z = transform.rotation * new Vector3(0, 0, h.z);
            return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        // The nearest box the ray meets within maxDistance; a box the ray starts inside is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            float len = direction.magnitude;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Transform t = c.transform;
                Quaternion inv = Quaternion.Inverse(t.rotation);
                Vector3 o = inv * (origin - t.position), d = inv * (direction * (1 / len)), h = c.half;
                float near = float.MinValue, far = float.MaxValue;
                bool miss = false;
                for (int i = 0; i < 3; i++)
                {
                    float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float hi = Math.Abs(i == 0 ? h.x : i == 1 ? h.y : h.z);
                    if (Math.Abs(di) < 1e-7f)
                    {
                        if (oi < -hi || oi > hi) miss = true;
                        continue;
                    }
                    float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (miss || near > far || near < 0 || near > maxDistance || near >= hitInfo.distance) continue;
                hitInfo = new RaycastHit { collider = c, distance = near };
            }
            return hitInfo.collider != null;
        }
    }

    public enum RigidbodyConstraints { None, FreezeRotation }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        Vector3 angularVelocity;
        public float drag, angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public bool isKinematic, detectCollisions = true;
        Vector3 force, torque;

        public void AddForce(Vector3 f) => force = force + f;
        public void AddTorque(Vector3 t) => torque = torque + t;

        // Axis by axis; a body with a collider does not move into a box it was not in already.
        void Move(Vector3 step)
        {
            Collider own = GetComponent<Collider>();
            Collider[] others = own == null || !detectCollisions ? new Collider[0]
                : Object.FindObjectsOfType<Collider>().Where(c => c.gameObject != gameObject).ToArray();
            Vector3 p = transform.position;
            for (int i = 0; i < 3; i++)
            {
                Vector3 next = p + new Vector3(i == 0 ? step.x : 0, i == 1 ? step.y : 0, i == 2 ? step.z : 0);
                // A blocked axis only stops this body's velocity on that axis, and the other box
                // is never pushed, unlike Unity, where a dynamic body that is hit is moved aside.
                if (others.Any(c => own.Overlaps(c, next) && !own.Overlaps(c, p)))
                    velocity = new Vector3(i == 0 ? 0 : velocity.x, i == 1 ? 0 : velocity.y, i == 2 ? 0 : velocity.z);
                else
                    p = next;
            }
            transform.position = p;
        }

        // Once a frame: forces over a physics step (mass 1), then drag, then the move.
        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody>())
            {
                if (!r.isKinematic)
                {
                    r.velocity = (r.velocity + r.force * Time.fixedDeltaTime) * Math.Max(0, 1 - r.drag * dt);
                    r.angularVelocity = (r.angularVelocity + r.torque * Time.fixedDeltaTime) * Math.Max(0, 1 - r.angularDrag * dt);
                    if (r.constraints == RigidbodyConstraints.FreezeRotation) r.angularVelocity = Vector3.zero;
                    r.Move(r.velocity * dt);
                    Vector3 w = r.angularVelocity * (dt * 180 / MathF.PI);
                    r.transform.rotation = Quaternion.Euler(w.x, w.y, w.z) * r.transform.rotation;
                }
                r.force = r.torque = Vector3.zero;
            }
        }
    }
}
