// Stand-in for the Unity engine's built-in components (UnityEngine): transforms, camera, sprites, canvas,
// audio, 2D physics and the animator. Not Unity: only what the game's scripts call, doing that work.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps transforms as a parent tree whose world position, rotation and scale are worked out on
    /// each read from the chain of parents. Physics2D.Step, which Engine.Frame calls once per
    /// frame, moves bodies and sends trigger and collision messages when circles overlap.
    /// Animator.Tick picks each layer's state from a play request, a one-shot state still playing,
    /// or the first state whose condition holds.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 position = this.position; Quaternion rotation = this.rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) { this.position = position; this.rotation = rotation; }
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 local = Quaternion.Inverse(parent.rotation) * (value - parent.position), s = parent.lossyScale;
                localPosition = new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
            }
        }
        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// The corners are laid out around position as the center and stay axis-aligned, unlike
        /// Unity, which places the rect by its pivot and applies the rotation.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            Vector3 half = Vector3.Scale(lossyScale, (Vector3)sizeDelta) / 2, center = position;
            corners[0] = center - half;
            corners[1] = new Vector3(center.x - half.x, center.y + half.y, center.z);
            corners[2] = center + half;
            corners[3] = new Vector3(center.x + half.x, center.y - half.y, center.z);
        }
    }

    public static class RectTransformUtility
    {
        // Screen-space overlay canvases (the callers pass no camera): a world point of the interface is its screen point.
        public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint) => worldPoint;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Only an orthographic camera without rotation is modelled, and p.z comes back unchanged,
        /// unlike Unity, which treats that z as a distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = orthographicSize / (Screen.height / 2f);
            return new Vector3(transform.position.x + (p.x - Screen.width / 2f) * unit, transform.position.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// isPlaying is a plain field that stays true once Play sets it, unlike Unity, where it is
        /// read-only and turns false when the clip ends or is stopped.
        /// </summary>
        public bool isPlaying;
        public void Play() => isPlaying = true; // no sound device here: the clip is marked as playing
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime; // a unit mass, for one physics step
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public Vector2 offset;
        internal Vector3 center => transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, offset);
        internal float worldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(CircleCollider2D, CircleCollider2D)> pairs = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        /// <summary>
        /// Only circle colliders are tested, once per frame with Time.deltaTime, and overlapping
        /// solid bodies are never pushed apart. Only OnCollisionEnter2D is sent, unlike Unity,
        /// which resolves contacts and also sends OnCollisionStay2D and OnCollisionExit2D.
        /// </summary>
        internal static void Step()
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            var colliders = Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled).ToList();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if (bodyA == bodyB) continue; // one body, or two static colliders
                    if ((a.center - b.center).magnitude <= a.worldRadius + b.worldRadius) now.Add((a, b));
                }
            foreach (var (a, b) in now)
            {
                bool trigger = a.isTrigger || b.isTrigger;
                if (!pairs.Contains((a, b)))
                {
                    if (trigger) Send(a, b, "OnTriggerEnter2D");
                    else { a.SendMessage("OnCollisionEnter2D", new Collision2D { collider = b }); if (!b.destroyed) b.SendMessage("OnCollisionEnter2D", new Collision2D { collider = a }); }
                }
                else if (trigger) Send(a, b, "OnTriggerStay2D");
            }
            foreach (var (a, b) in pairs.Where(p => !now.Contains(p)).ToList())
                if (a.isTrigger || b.isTrigger) Send(a, b, "OnTriggerExit2D");
            pairs.Clear();
            pairs.UnionWith(now);
        }

        static void Send(Collider2D a, Collider2D b, string message)
        {
            if (!a.destroyed && !b.destroyed) a.SendMessage(message, b);
            if (!a.destroyed && !b.destroyed) b.SendMessage(message, a);
        }
    }

    public struct AnimatorStateInfo
    {
        public string name;
        public bool IsName(string name) => this.name == name;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>A state of the host's animator controllers: entered when its condition holds, or by Play.</summary>
    public class AnimatorState
    {
        public string name;
        public int layer;
        public Func<Animator, bool> condition;
        public float length;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public Action<Animator, bool> clip; // what the state's animation does on entering (true) and leaving (false)
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> states = new List<AnimatorState>();
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<int, AnimatorState> current = new Dictionary<int, AnimatorState>();
        readonly Dictionary<int, float> timeInState = new Dictionary<int, float>();
        readonly Dictionary<int, bool> oneShot = new Dictionary<int, bool>(); // a state a trigger started plays to its end
        string playRequest;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
        public bool GetTrigger(string name) => triggers.Contains(name);
        public void Play(string stateName) => playRequest = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { name = current.GetValueOrDefault(layerIndex)?.name };

        internal void Tick()
        {
            if (runtimeAnimatorController == null) return;
            var states = runtimeAnimatorController.states;
            var played = states.FirstOrDefault(s => s.name == playRequest);
            playRequest = null;
            foreach (int layer in states.Select(s => s.layer).Distinct().ToList())
            {
                current.TryGetValue(layer, out var state);
                var chosen = played != null && played.layer == layer ? played : oneShot.GetValueOrDefault(layer) ? state
                    : states.FirstOrDefault(s => s.layer == layer && s.condition != null && s.condition(this)) ?? state;
                if (chosen != state) { Exit(state); Enter(chosen); continue; }
                if (state == null) continue;
                timeInState[layer] += Time.deltaTime;
                foreach (var b in state.behaviours) b.OnStateUpdate(this, new AnimatorStateInfo { name = state.name }, layer);
                if (state.length > 0 && timeInState[layer] >= state.length - 1e-4f)
                {
                    Exit(state);
                    if (destroyed) return;
                    var again = states.FirstOrDefault(s => s.layer == layer && s.condition != null && s.condition(this)) ?? state;
                    Enter(again);
                }
            }
        }

        void Enter(AnimatorState state)
        {
            if (state == null || destroyed) return;
            current[state.layer] = state;
            timeInState[state.layer] = 0;
            oneShot[state.layer] = triggers.RemoveWhere(t => state.condition != null && Spends(state, t)) > 0 && state.length > 0;
            state.clip?.Invoke(this, true);
            foreach (var b in state.behaviours) b.OnStateEnter(this, new AnimatorStateInfo { name = state.name }, state.layer);
        }

        bool Spends(AnimatorState state, string trigger)
        {
            triggers.Remove(trigger);
            bool needed = !state.condition(this);
            triggers.Add(trigger);
            return needed;
        }

        void Exit(AnimatorState state)
        {
            if (state == null) return;
            current[state.layer] = null;
            state.clip?.Invoke(this, false);
            foreach (var b in state.behaviours) b.OnStateExit(this, new AnimatorStateInfo { name = state.name }, state.layer);
        }
    }
}
