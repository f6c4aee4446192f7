// Stand-in for the Unity engine's physics queries: box colliders and ray casts against them.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; } = Vector3.zero;

        // Distance along the ray to where it enters the box, tested in the collider's local space;
        // a ray that starts inside the box does not hit it.
        internal bool Intersect(Ray ray, out float distance)
        {
            Matrix4x4 m = transform.worldToLocalMatrix;
            Vector3 lo = m.MultiplyPoint3x4(ray.origin), ld = m.MultiplyVector(ray.direction);
            Vector3 lmin = center - size * 0.5f, lmax = center + size * 0.5f;
            float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z };
            float[] min = { lmin.x, lmin.y, lmin.z }, max = { lmax.x, lmax.y, lmax.z };
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) { distance = 0f; return false; }
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            }
            distance = enter;
            return enter >= 0f && enter <= exit;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        // The nearest enabled box collider on an active scene object that the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (GameObject go in Scene.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    float t;
                    if (!box.enabled || !box.Intersect(ray, out t) || t > maxDistance || (found && t >= hitInfo.distance)) continue;
                    hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = box };
                    found = true;
                }
            }
            return found;
        }
    }
}
