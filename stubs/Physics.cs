// Stand-in for the Unity engine: colliders, the character controller and the sphere cast, with
// only the members the game's scripts call. Every collider counts as its box in world space.
using System.Collections.Generic;
using System.Linq;
using Numeric = System.Numerics;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        Ignore
    }

    public struct RaycastHit
    {
        public float distance { get; internal set; }
        public Transform transform { get; internal set; }
    }

    public class Collider : Component
    {
        /// <summary>
        /// The box's size around the object's origin, before the transform scales and turns it.
        /// </summary>
        internal Vector3 size;

        public bool enabled { get; set; } = true;

        /// <summary>
        /// The smallest world-space box, corners min and max, that holds the collider.
        /// </summary>
        internal virtual (Vector3 min, Vector3 max) WorldBox()
        {
            Numeric.Matrix4x4 localToWorld = transform.LocalToWorld;
            Numeric.Vector3 min = new Numeric.Vector3(float.MaxValue);
            Numeric.Vector3 max = new Numeric.Vector3(float.MinValue);
            for (int corner = 0; corner < 8; corner++)
            {
                Numeric.Vector3 local = new Numeric.Vector3(corner & 1, (corner >> 1) & 1, (corner >> 2) & 1) - new Numeric.Vector3(0.5f);
                Numeric.Vector3 world = Numeric.Vector3.Transform(local * size, localToWorld);
                min = Numeric.Vector3.Min(min, world);
                max = Numeric.Vector3.Max(max, world);
            }

            return (min, max);
        }

        internal static IEnumerable<(Collider collider, Vector3 min, Vector3 max)> EnabledBoxes()
        {
            return GameObject.FindObjects<Collider>().Where(collider => collider.enabled).Select(collider =>
            {
                (Vector3 min, Vector3 max) = collider.WorldBox();
                return (collider, min, max);
            });
        }
    }

    /// <summary>
    /// The capsule counts as an upright box, radius wide and height high around center.
    /// </summary>
    public sealed class CharacterController : Collider
    {
        public float height { get; set; }
        public float radius { get; set; }
        public Vector3 center { get; set; }
        public float stepOffset { get; set; }
        public float slopeLimit { get; set; }
        public float skinWidth { get; set; }
        public float minMoveDistance { get; set; }
        public bool isGrounded { get; private set; }

        internal override (Vector3 min, Vector3 max) WorldBox()
        {
            Vector3 extents = new Vector3(radius, height * 0.5f, radius);
            Vector3 middle = transform.position + center;
            return (middle - extents, middle + extents);
        }

        /// <summary>
        /// Moves sideways unless a box taller than stepOffset above the feet is in the way, then
        /// up or down, standing on the highest box top under the feet that is within stepOffset
        /// of them; isGrounded tells whether it stands on one.
        /// </summary>
        public void Move(Vector3 motion)
        {
            List<(Collider collider, Vector3 min, Vector3 max)> boxes = EnabledBoxes().Where(box => box.collider != this).ToList();
            float feet = WorldBox().min.y;
            Vector3 position = transform.position;
            Vector3 sideways = position + new Vector3(motion.x, 0f, motion.z);
            if (!boxes.Any(box => IsUnder(sideways, box.min, box.max) && box.max.y > feet + stepOffset && box.min.y < feet + height))
            {
                position = sideways;
            }

            float ground = boxes.Where(box => IsUnder(position, box.min, box.max) && box.max.y <= feet + stepOffset)
                .Select(box => box.max.y)
                .DefaultIfEmpty(float.NegativeInfinity)
                .Max();
            isGrounded = feet + motion.y <= ground;
            position.y += Mathf.Max(feet + motion.y, ground) - feet;
            transform.position = position;
        }

        /// <summary>
        /// Whether the box overlaps the controller's footprint with the controller at position.
        /// </summary>
        private bool IsUnder(Vector3 position, Vector3 min, Vector3 max)
        {
            Vector3 middle = position + center;
            return middle.x + radius > min.x && middle.x - radius < max.x && middle.z + radius > min.z && middle.z - radius < max.z;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Sweeps the sphere from origin along direction: it touches a box where its center enters
        /// the box grown by radius. A box the sphere starts in is hit at distance 0. Every object
        /// is on the Default layer, layer 0, and nothing is a trigger.
        /// </summary>
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            if ((layerMask & 1) == 0)
            {
                return 0;
            }

            int count = 0;
            direction = direction.normalized;
            foreach ((Collider collider, Vector3 min, Vector3 max) in Collider.EnabledBoxes())
            {
                float enter = 0f;
                float exit = maxDistance;
                if (count < results.Length
                    && Slab(origin.x, direction.x, min.x - radius, max.x + radius, ref enter, ref exit)
                    && Slab(origin.y, direction.y, min.y - radius, max.y + radius, ref enter, ref exit)
                    && Slab(origin.z, direction.z, min.z - radius, max.z + radius, ref enter, ref exit))
                {
                    results[count++] = new RaycastHit { distance = enter, transform = collider.transform };
                }
            }

            return count;
        }

        /// <summary>
        /// Physics reads the transforms whenever it is asked, so there is nothing to sync.
        /// </summary>
        public static void SyncTransforms()
        {
        }

        /// <summary>
        /// Narrows enter and exit, the distances along the ray, to where it lies between low and
        /// high on one axis; false once nothing is left.
        /// </summary>
        private static bool Slab(float origin, float direction, float low, float high, ref float enter, ref float exit)
        {
            if (Mathf.Abs(direction) < 1e-6f)
            {
                return origin >= low && origin <= high;
            }

            float first = (low - origin) / direction;
            float second = (high - origin) / direction;
            enter = Mathf.Max(enter, Mathf.Min(first, second));
            exit = Mathf.Min(exit, Mathf.Max(first, second));
            return enter <= exit;
        }
    }
}
