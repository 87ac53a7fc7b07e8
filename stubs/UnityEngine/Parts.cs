// Stand-in for the Unity engine (headless, no renderer): colliders, physics queries, cameras,
// renderers, sound, the Animator, UI, navigation and the old networking base class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A box around its object: center and size in the object's scale.</summary>
    public class Collider : Behaviour
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public bool isTrigger;
        public Bounds bounds => new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale));
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public static class Physics
    {
        /// <summary>The nearest collider that the ray enters; a collider around the origin is passed over.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = default;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Engine.SceneComponents<Collider>())
            {
                Bounds b = c.bounds;
                if (!c.enabled || b.Contains(ray.origin) || !b.IntersectRay(ray, out float d) || d > best) continue;
                best = d;
                found = true;
                hit = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) =>
            Raycast(new Ray(start, end - start), out hit, Vector3.Distance(start, end));
    }

    /// <summary>A pinhole camera of 1024 by 768 pixels; it draws nothing.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int pixelWidth => 1024;
        public int pixelHeight => 768;

        /// <summary>
        /// A disabled Camera on a tagged object is still returned here, whereas Unity's Camera.main
        /// gives the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Ray ScreenPointToRay(Vector3 screen)
        {
            float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float half = pixelHeight / 2f;
            var dir = new Vector3((screen.x - pixelWidth / 2f) / half * t, (screen.y - half) / half * t, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] points = new Vector3[2];
        public float startWidth, endWidth;
        public Color startColor, endColor;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>The clips played so far; nothing is heard.</summary>
        public readonly List<AudioClip> played = new List<AudioClip>();
        public void PlayOneShot(AudioClip clip) => played.Add(clip);
    }

    public class Texture : Object { }

    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    /// <summary>A field of a script set to 1 or 0 over a stretch of the clip, as an animated property.</summary>
    public class AnimationCurve
    {
        public Type type;
        public string field;
        public float from, to;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public readonly List<AnimationCurve> curves = new List<AnimationCurve>();
        public void AddEvent(AnimationEvent e) => events.Add(e);
    }

    /// <summary>Keeps its parameters; plays its clip, looped, while speed is above 0.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<AvatarIKGoal, (float position, float rotation)> ikWeights = new Dictionary<AvatarIKGoal, (float, float)>();
        public float speed = 1f;
        public bool applyRootMotion;
        public AnimationClip clip;
        public float time;
        public float lookAtWeight;
        public Vector3 lookAtPosition;

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// The trigger stays true until it is overwritten, since nothing here clears it, whereas
        /// Unity resets a trigger once a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? Convert.ToSingle(v) : 0f;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? Convert.ToInt32(v) : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && Convert.ToBoolean(v);

        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
        public void SetLookAtPosition(Vector3 position) => lookAtPosition = position;
        public void SetIKPositionWeight(AvatarIKGoal goal, float w) => ikWeights[goal] = (w, GetIKRotationWeight(goal));
        public void SetIKRotationWeight(AvatarIKGoal goal, float w) => ikWeights[goal] = (GetIKPositionWeight(goal), w);
        public float GetIKPositionWeight(AvatarIKGoal goal) => ikWeights.TryGetValue(goal, out var w) ? w.position : 0f;
        public float GetIKRotationWeight(AvatarIKGoal goal) => ikWeights.TryGetValue(goal, out var w) ? w.rotation : 0f;
        /// <summary>
        /// Both IK setters drop their arguments, so no limb moves, whereas Unity places the goal
        /// during the IK pass when its weight is above 0.
        /// </summary>
        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) { }

        internal void Advance(float dt)
        {
            if (!isActiveAndEnabled) return;
            if (clip != null && speed > 0 && clip.length > 0)
            {
                float from = time, to = time + dt * speed;
                // An event at the time the clip stands on has fired already, unless the clip is at its start.
                foreach (AnimationEvent e in clip.events.Where(e => (e.time > from || from == 0) && e.time < to).ToList())
                {
                    if (destroyed || speed <= 0) break;
                    time = e.time;
                    gameObject.SendMessage(e.functionName, e.intParameter);
                }
                if (speed > 0 && !destroyed) time = to;
                if (time >= clip.length) time -= clip.length;
                if (!destroyed) SetCurves();
            }
            if (destroyed) return;
            foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>())
            {
                if (!m.started || !m.isActiveAndEnabled) continue;
                Engine.Call(m, "OnAnimatorMove");
                Engine.Call(m, "OnAnimatorIK", 0);
            }
        }

        void SetCurves()
        {
            foreach (AnimationCurve c in clip.curves)
            {
                Component target = gameObject.GetComponent(c.type);
                FieldInfo f = c.type.GetField(c.field);
                bool on = time >= c.from && time < c.to;
                f?.SetValue(target, f.FieldType == typeof(bool) ? on : (object)(on ? 1f : 0f));
            }
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        internal Vector3 target;
    }

    /// <summary>Walks its object straight to its destination; every point can be reached.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3 target;
        bool walking;
        float remaining;

        public float speed = 3.5f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public bool isStopped;
        public bool isOnNavMesh => true;
        public Vector3 velocity { get; private set; }
        public bool hasPath => walking;
        public float remainingDistance => walking ? Vector3.Distance(transform.position, target) : remaining;

        public Vector3 destination
        {
            get => walking ? target : transform.position;
            set { target = value; walking = true; }
        }

        public bool SetDestination(Vector3 point) { destination = point; return true; }

        public bool CalculatePath(Vector3 point, NavMeshPath path)
        {
            path.target = point;
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (path.status != NavMeshPathStatus.PathComplete) return false;
            destination = path.target;
            return true;
        }

        public void ResetPath() { walking = false; velocity = Vector3.zero; }

        internal void Advance(float dt)
        {
            if (!isActiveAndEnabled || !walking || isStopped) { velocity = Vector3.zero; return; }
            Vector3 to = target - transform.position;
            float distance = to.magnitude;
            if (distance - stoppingDistance <= 0.01f)
            {
                remaining = distance;
                walking = false;
                velocity = Vector3.zero;
                return;
            }
            Vector3 dir = to / distance;
            float step = Math.Min(speed * dt, distance - stoppingDistance);
            transform.position += dir * step;
            // Velocity and movement jump to full speed at once and acceleration is never read,
            // whereas Unity's agent speeds up and slows down by its acceleration.
            velocity = dt > 0 ? dir * speed : Vector3.zero;
            // The agent faces its flat walking direction in a single step, whereas Unity turns it
            // gradually at its angular speed.
            if (dir.x != 0 || dir.z != 0) transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.z));
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture;
        /// <summary>
        /// With no texture set this gives null, whereas Unity's RawImage returns a default white
        /// texture instead.
        /// </summary>
        public Texture mainTexture => texture;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.Networking
{
    public class NetworkWriter { }
    public class NetworkReader { }

    public class NetworkBehaviour : MonoBehaviour
    {
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }
}
