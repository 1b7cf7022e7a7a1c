// Stand-in for the Unity engine's physics, rendering, camera, audio, animation and navmesh parts
// (UnityEngine, UnityEngine.AI), not the engine itself. Colliders are boxes around their object;
// bodies move by their velocity with no gravity and no collision response; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Impulse }

    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = Vector3.one;
        internal Vector3 min(float pad) => transform.position - (size * 0.5f + Vector3.one * pad);
        internal Vector3 max(float pad) => transform.position + size * 0.5f + Vector3.one * pad;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        /// <summary>Set by the scene: the share of velocity lost per second.</summary>
        public float drag;
        public void AddForce(Vector3 force, ForceMode mode) =>
            velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.fixedDeltaTime);
        /// <summary>
        /// This sets the position at once, whereas Unity moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        static HashSet<(Collider body, Collider trigger)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Cast(ray, 0, out hit, maxDistance);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) => Cast(new Ray(origin, direction), 0, out hit, maxDistance);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance) => Cast(ray, radius, out hit, maxDistance);

        static IEnumerable<Collider> Colliders() => Engine.SceneObjects().SelectMany(g => g.components.OfType<Collider>());

        /// <summary>The nearest box the ray enters within range; a box it starts inside is passed over.</summary>
        static bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            foreach (Collider c in Colliders())
            {
                Vector3 lo = c.min(radius), hi = c.max(radius);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int a = 0; a < 3; a++)
                {
                    float o = ray.origin[a], d = ray.direction[a];
                    if (Math.Abs(d) < 1e-6f)
                    {
                        if (o <= lo[a] || o >= hi[a]) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (lo[a] - o) / d, t2 = (hi[a] - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= 0 || enter > exit || enter > maxDistance || (hit.collider && enter >= hit.distance)) continue;
                hit = new RaycastHit { collider = c, point = ray.origin + ray.direction * enter, distance = enter };
            }
            return hit.collider;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 alo = a.min(0), ahi = a.max(0), blo = b.min(0), bhi = b.max(0);
            for (int i = 0; i < 3; i++) if (ahi[i] <= blo[i] || bhi[i] <= alo[i]) return false;
            return true;
        }

        /// <summary>Moves the bodies, then sends OnTriggerEnter to both sides of each new body-trigger overlap.</summary>
        internal static void Step(float dt)
        {
            List<Collider> colliders = Colliders().ToList();
            foreach (Rigidbody rb in colliders.Select(c => c.GetComponent<Rigidbody>()).Where(r => r != null))
            {
                rb.velocity = rb.velocity * (1 / (1 + rb.drag * dt));
                rb.transform.position += rb.velocity * dt;
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider body in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (Collider trigger in colliders.Where(c => c.isTrigger && c.gameObject != body.gameObject && Overlap(body, c)))
                {
                    now.Add((body, trigger));
                    if (touching.Contains((body, trigger))) continue;
                    // Only OnTriggerEnter is sent, and only when a Rigidbody's box first overlaps
                    // a trigger; Unity also sends OnTriggerStay, OnTriggerExit and collision
                    // messages.
                    Engine.SendToObject(body.gameObject, "OnTriggerEnter", trigger);
                    Engine.SendToObject(trigger.gameObject, "OnTriggerEnter", body);
                }
            touching = now;
        }
    }

    public class Shader : Object
    {
        public bool isSupported = true;
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material current;
        public Material material { get => current ??= new Material((Shader)null); set => current = value; }

        /// <summary>While enabled and active, and its position projects onto the screen in front of the main camera.</summary>
        public bool isVisible
        {
            // Only the object's position point is tested against the main camera, whereas Unity
            // tests the renderer's bounds against any camera.
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || !cam) return false;
                Vector3 p = cam.WorldToScreenPoint(transform.position);
                return p.z > 0 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public int numPositions { get => positions.Length; set => positions = new Vector3[value]; }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        /// <summary>Perspective projection onto Screen.width x Screen.height; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = 0.5f * Screen.height / MathF.Tan(fieldOfView * MathF.PI / 360) / l.z;
            return new Vector3(Screen.width * 0.5f + l.x * k, Screen.height * 0.5f + l.y * k, l.z);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Here isPlaying turns true even with no clip and never turns false again, whereas Unity's
        /// becomes false when there is no clip or the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        /// <summary>
        /// This plays nothing; Unity creates a temporary audio object at the point and plays the
        /// clip there.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks its object straight toward the destination at its speed.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? destination;
        public void SetDestination(Vector3 target) => destination = target;

        void Update()
        {
            if (destination == null) return;
            Vector3 way = destination.Value - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = way.magnitude <= step ? destination.Value : transform.position + way.normalized * step;
        }
    }
}
