// Stand-in of the Unity engine (not the engine): box colliders, raycasts and rigidbodies moved by their
// forces each frame, with drag and no gravity.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { }

    // A box of the object's scale (1 by 1 by 1 at scale 1) around its position.
    public class BoxCollider : Collider { }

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
                Vector3 o = inv * (origin - t.position), d = inv * (direction * (1 / len)), h = t.lossyScale * 0.5f;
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
        public Vector3 velocity, angularVelocity;
        public float drag, angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        public bool isKinematic, detectCollisions = true;
        Vector3 force, torque;

        public void AddForce(Vector3 f) => force = force + f;
        public void AddTorque(Vector3 t) => torque = torque + t;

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
                    r.transform.position = r.transform.position + r.velocity * dt;
                    Vector3 w = r.angularVelocity * (dt * 180 / MathF.PI);
                    r.transform.rotation = Quaternion.Euler(w.x, w.y, w.z) * r.transform.rotation;
                }
                r.force = r.torque = Vector3.zero;
            }
        }
    }
}
