// Stand-in for the game engine's 2D physics (UnityEngine): a simulated Rigidbody2D moves its object
// each frame under gravity; box colliders send OnTriggerEnter2D to both objects' scripts when two
// begin to overlap, at least one is a trigger and at least one object has a simulated Rigidbody2D.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public bool simulated = true;

        /// <summary>
        /// With a mass of 1, an impulse adds straight to the velocity.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
        }

        /// <summary>
        /// With an inertia of 1, an impulse adds to the spin in radians per second.
        /// </summary>
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            angularVelocity += (mode == ForceMode2D.Impulse ? torque : torque * Time.deltaTime) * Mathf.Rad2Deg;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public static class Physics2D
    {
        internal static HashSet<KeyValuePair<Collider2D, Collider2D>> s_touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        /// <summary>
        /// Moves the simulated bodies, then reports the pairs that began to overlap.
        /// </summary>
        internal static void Simulate(float deltaTime)
        {
            var colliders = new List<BoxCollider2D>();
            foreach (GameObject go in EngineLoop.s_objects.Where(o => o.activeInHierarchy).ToArray())
            {
                var body = go.GetComponent<Rigidbody2D>();
                if (body != null && body.simulated)
                {
                    body.velocity += (Vector2)(Physics.gravity * body.gravityScale * deltaTime);
                    body.transform.position += (Vector3)(body.velocity * deltaTime);
                    float angle = body.transform.localRotation.eulerAngles.z + body.angularVelocity * deltaTime;
                    body.transform.localRotation = Quaternion.Euler(0, 0, angle);
                }
                colliders.AddRange(go.m_components.OfType<BoxCollider2D>().Where(c => c.enabled));
            }
            var touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            foreach (BoxCollider2D moving in colliders.Where(HasBody))
            {
                foreach (BoxCollider2D other in colliders)
                {
                    if (other.gameObject == moving.gameObject || !(moving.isTrigger || other.isTrigger) || !Overlap(moving, other))
                    {
                        continue;
                    }
                    bool ordered = HasBody(other) && other.GetHashCode() < moving.GetHashCode();
                    touching.Add(ordered
                        ? new KeyValuePair<Collider2D, Collider2D>(other, moving)
                        : new KeyValuePair<Collider2D, Collider2D>(moving, other));
                }
            }
            HashSet<KeyValuePair<Collider2D, Collider2D>> before = s_touching;
            s_touching = touching;
            // Only pairs that begin to overlap are reported; Unity also sends OnTriggerStay2D and
            // OnTriggerExit2D, which this stub never does.
            foreach (KeyValuePair<Collider2D, Collider2D> pair in touching.Where(p => !before.Contains(p)).ToArray())
            {
                Enter(pair.Key, pair.Value);
                Enter(pair.Value, pair.Key);
            }
        }

        private static void Enter(Collider2D self, Collider2D other)
        {
            if (!self.IsAlive || !other.IsAlive || !self.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour script in self.gameObject.m_components.OfType<MonoBehaviour>().ToArray())
            {
                if (script.m_live)
                {
                    EngineLoop.Send(script, "OnTriggerEnter2D", other);
                }
            }
        }

        private static bool HasBody(Collider2D collider)
        {
            var body = collider.GetComponent<Rigidbody2D>();
            return body != null && body.simulated;
        }

        /// <summary>
        /// Boxes are compared as axis-aligned from position and lossyScale only, so rotation is
        /// ignored here, unlike Unity's BoxCollider2D, which turns with its transform.
        /// </summary>
        private static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 ca = a.transform.TransformPoint(a.offset);
            Vector3 cb = b.transform.TransformPoint(b.offset);
            Vector3 sa = a.transform.lossyScale;
            Vector3 sb = b.transform.lossyScale;
            return Mathf.Abs(ca.x - cb.x) * 2 < Mathf.Abs(a.size.x * sa.x) + Mathf.Abs(b.size.x * sb.x)
                && Mathf.Abs(ca.y - cb.y) * 2 < Mathf.Abs(a.size.y * sa.y) + Mathf.Abs(b.size.y * sb.y);
        }
    }
}
