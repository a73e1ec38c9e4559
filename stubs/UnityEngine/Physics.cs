// Stand-in for Unity's physics: rays against axis-aligned box colliders (rotation and scale are not
// taken into account) and a CharacterController that stands on a flat floor at y = 0.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public class Collider : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
    }

    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 position = transform.position + motion;
            isGrounded = position.y <= 0f;
            if (isGrounded) position.y = 0f;
            transform.position = position;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest box hit; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (GameObject gameObject in EngineLoop.Objects)
            {
                if (!gameObject.activeInHierarchy || gameObject.IsGone || (layerMask & (1 << gameObject.layer)) == 0) continue;
                foreach (Component component in gameObject.Components)
                {
                    if (component is not BoxCollider box || !box.enabled) continue;
                    // Only Ignore skips triggers here, so UseGlobal acts like Collide; in Unity,
                    // UseGlobal follows Physics.queriesHitTriggers, which is true by default, so
                    // the two agree only while that setting is left alone.
                    if (box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                    if (Enter(ray, box.transform.position + box.center, box.size * 0.5f) is float distance && distance <= nearest)
                    {
                        nearest = distance;
                        hitInfo = new RaycastHit { transform = box.transform };
                    }
                }
            }
            return hitInfo.transform is not null;
        }

        private static float? Enter(Ray ray, Vector3 center, Vector3 extents)
        {
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            float[] origin = { ray.origin.x - center.x, ray.origin.y - center.y, ray.origin.z - center.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] half = { extents.x, extents.y, extents.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (MathF.Abs(direction[axis]) < 1e-8f)
                {
                    if (MathF.Abs(origin[axis]) > half[axis]) return null;
                    continue;
                }
                float t1 = (-half[axis] - origin[axis]) / direction[axis];
                float t2 = (half[axis] - origin[axis]) / direction[axis];
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            return near >= 0f && near <= far ? near : null;
        }
    }
}
