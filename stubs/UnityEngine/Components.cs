// Stand-in for the game engine's physics, rendering and audio components and assets: colliders
// (bounds only; no gravity and no collisions), Rigidbody, Physics.Raycast, Camera, MeshRenderer,
// Material, Font, Animator, AudioSource (no sound; state only) and the editor's Gizmos (nothing).
namespace UnityEngine
{
    public class Material : Object { }

    public class PhysicMaterial : Object { }

    public class Font : Object { }

    public class AudioClip : Object { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        // The world box around the turned and scaled box's corners.
        public override Bounds bounds
        {
            get
            {
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 p = transform.TransformPoint(corner);
                    lo = Vector3.Min(lo, p);
                    hi = Vector3.Max(hi, p);
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }

        /// <summary>
        /// Both moves apply at once here; the engine applies them during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }

        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }

    public static class Physics
    {
        // Tests the colliders' bounds; a collider that holds the ray's origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            foreach (var col in Host.Colliders())
            {
                Bounds b = col.bounds;
                if (b.Contains(origin)) continue;
                float d = b.IntersectRay(origin, direction.normalized);
                if (d >= 0f && d <= maxDistance) return true;
            }
            return false;
        }
    }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public static Camera main
        {
            get
            {
                foreach (var go in Host.AllObjects())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy) return go.GetComponent<Camera>();
                }
                return null;
            }
        }

        // A plain perspective projection: pixels from the bottom left, z the depth in front.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = Screen.height * 0.5f / (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = p.z == 0f ? 1e-5f : p.z;
            return new Vector3(Screen.width * 0.5f + p.x / z * focal, Screen.height * 0.5f + p.y / z * focal, p.z);
        }
    }

    public class Animator : Behaviour
    {
        internal string m_LastTrigger;

        /// <summary>
        /// Only remembers the last name; no state machine runs, unlike the engine's Animator.
        /// </summary>
        public void SetTrigger(string name) { m_LastTrigger = name; }
    }

    public class AudioSource : Behaviour
    {
        private bool m_Playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float panStereo { get; set; }

        public bool isPlaying { get { return m_Playing && enabled && clip != null && gameObject.activeInHierarchy; } }

        public void Play() { m_Playing = enabled; }

        public void Stop() { m_Playing = false; }

        public void Pause() { m_Playing = false; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing; the engine draws the line in the editor's scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
