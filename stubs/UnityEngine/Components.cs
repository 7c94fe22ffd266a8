// Stand-in for the Unity engine (UnityEngine): rendering, camera, audio, physics and animation components, kept as plain state (physics hits nothing).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public bool receiveShadows = true;
        [System.NonSerialized] bool ownMaterial;

        // As in Unity, reading material gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(); ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public bool flipX;
    }

    public class Light : Behaviour { }

    // Plain projection math: perspective from fieldOfView, or orthographic with orthographicSize.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 1f;
        const float near = 0.3f;

        public static Camera main
        {
            get
            {
                foreach (var g in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        float aspect { get { return (float)Screen.width / Screen.height; } }

        float HalfHeight(float depth) { return orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth; }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * h * aspect) + 0.5f, local.y / (2f * h) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = HalfHeight(v.z);
            var local = new Vector3((v.x - 0.5f) * 2f * h * aspect, (v.y - 0.5f) * 2f * h, v.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }

        public Ray ScreenPointToRay(Vector3 s)
        {
            var v = ScreenToViewportPoint(s);
            var from = ViewportToWorldPoint(new Vector3(v.x, v.y, near));
            var to = ViewportToWorldPoint(new Vector3(v.x, v.y, near + 1f));
            return new Ray(from, to - from);
        }

        public void SetReplacementShader(Shader shader, string replacementTag) { }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            cullingMask = other.cullingMask;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }

    // Plays for the clip's length of game time (or until Stop when looping).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f, volume = 1f, panStereo;
        [System.NonSerialized] float start = float.MaxValue;
        [System.NonSerialized] bool playing;

        public bool isPlaying
        {
            get { return playing && Time.time >= start && (loop || clip == null || Time.time < start + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f)); }
        }

        public float time
        {
            get { return isPlaying ? Time.time - start : 0f; }
            set { start = Time.time - value; }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay) { playing = clip != null; start = Time.time + delay; }
        public void Stop() { playing = false; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// Unity tests the ray against the scene's colliders; here every raycast misses, returns
        /// false and leaves the hit empty.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }
        public static void IgnoreCollision(Collider a, Collider b) { }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Rotation is ignored, unlike Unity, whose bounds enclose the rotated box: a 1 by 1 by 2
        /// box turned 90 degrees about y spans 2 in x there but 1 here.
        /// </summary>
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }

    public class MeshCollider : Collider { }

    public class CharacterController : Collider
    {
        public float stepOffset = 0.3f;

        // The only solid is the floor, the plane y = 0 that the A* grid lies on: a move stops on it.
        public void Move(Vector3 motion)
        {
            var p = transform.position + motion;
            transform.position = new Vector3(p.x, Mathf.Max(p.y, 0f), p.z);
        }
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// Unity scales the force by mode, mass and time step and adds torque from the position;
        /// here any mode adds the force straight to velocity, so (0, 5, 0) raises velocity.y by 5
        /// whatever the mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { if (!isKinematic) velocity += force; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
    }

    public class FixedJoint : Joint { }

    // Keeps its parameters and the state last played.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string currentState;

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0f; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
        public void Play(string stateName) { currentState = stateName; }
        /// <summary>
        /// Unity reports real transitions; here Play switches state at once, so no transition is
        /// ever in progress.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
    }

    // Plays on activation and for one second of game time (or until Stop when looping).
    public class ParticleSystem : Component
    {
        public bool enableEmission = true;
        public bool loop;
        public Color startColor = Color.white;
        float start = float.MinValue;
        bool playing;

        /// <summary>
        /// Unity takes the duration from the system's settings; here a non-looping system counts as
        /// playing for one second after Play.
        /// </summary>
        public bool isPlaying { get { return playing && (loop || Time.time < start + 1f); } }

        public void Play() { playing = true; start = Time.time; }
        public void Stop() { playing = false; }

        internal override void OnEngineActivate() { Play(); }
    }
}
