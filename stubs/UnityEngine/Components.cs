// Stand-in for Unity's built-in components and assets: Animator (states are AnimationClips with
// their lengths and animation events, sent to the object's scripts as Unity sends them),
// AudioSource (plays silent placeholder clips for their length), ParticleSystem, renderers,
// Camera (orthographic screen/world mapping), Canvas, colliders, Rigidbody2D (gravity and a first
// contact, enough for drops to land), Physics2D point queries, and the asset types (Sprite,
// Texture, Texture2D, AudioClip, TextAsset) plus WWW.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        public AnimatorUpdateMode updateMode;

        /// <summary>The states of the controller, one clip each (stand-in data).</summary>
        public AnimationClip[] clips = new AnimationClip[0];
        /// <summary>The state played whenever the animator is enabled (none when empty).</summary>
        public string defaultState;
        public float speed = 1f;

        AnimationClip current;
        float stateTime;
        float lastTime;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        /// <summary>Stand-in only: the state playing now, or null.</summary>
        public string CurrentState { get { return current != null ? current.name : null; } }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>
        /// Here an unknown state is ignored silently and layer is never used, whereas Unity logs a
        /// warning for a state it cannot find.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            var clip = clips.FirstOrDefault(c => c != null && StringToHash(c.name) == stateNameHash);
            if (clip == null)
                return;
            current = clip;
            stateTime = float.IsInfinity(normalizedTime) ? 0 : normalizedTime * clip.length;
            lastTime = stateTime - 1e-6f;
        }

        public void Update(float deltaTime)
        {
            if (current == null)
                return;
            var clip = current;
            stateTime += deltaTime * speed;
            foreach (var e in clip.events)
            {
                if (e.time > lastTime && e.time <= stateTime)
                {
                    gameObject.SendMessage(e.functionName);
                    if (current != clip)
                        return;
                }
            }
            if (clip.loop && clip.length > 0 && stateTime >= clip.length)
            {
                stateTime %= clip.length;
                lastTime = -1e-6f;
                return;
            }
            lastTime = stateTime;
        }

        internal override void EngineUpdate()
        {
            Update(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        internal override void EngineEnable()
        {
            if (!string.IsNullOrEmpty(defaultState))
                Play(defaultState);
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Length of the blank placeholder clips, in seconds (stand-in setting).</summary>
        public static float PlaceholderLength = 1f;

        public float length = PlaceholderLength;
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        /// <summary>Every clip started on any source, in order (stand-in only).</summary>
        public static readonly List<string> Played = new List<string>();

        float m_Volume = 1f;
        bool paused;

        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float time;
        public bool isPlaying { get; private set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public void Play()
        {
            if (clip == null)
                return;
            if (!paused)
                time = Math.Min(time, clip.length);
            paused = false;
            isPlaying = clip.length > time || loop;
            Played.Add(clip.name);
        }

        /// <summary>
        /// Only records the clip name, and isPlaying stays as it was, unlike Unity, where the clip
        /// plays on this source and the source reports playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
                Played.Add(clip.name);
        }

        public void Pause()
        {
            paused = isPlaying;
            isPlaying = false;
        }

        public void Stop()
        {
            paused = false;
            isPlaying = false;
            time = 0;
        }

        internal override void EngineUpdate()
        {
            if (!isPlaying || clip == null)
                return;
            time += Time.unscaledDeltaTime;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0)
                    time %= clip.length;
                else
                {
                    time = 0;
                    isPlaying = false;
                }
            }
        }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }

        public void Play() { isPlaying = true; }
        /// <summary>
        /// withChildren is ignored, whereas Unity also plays child particle systems when it is
        /// true; no particles are emitted in this stub.
        /// </summary>
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { isPlaying = false; }
        /// <summary>
        /// Empty here, whereas Unity removes every live particle of the system.
        /// </summary>
        public void Clear() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingLayerID;
        public int sortingOrder;
        public string sortingLayerName;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class TrailRenderer : Renderer
    {
        public Gradient colorGradient;
        public float time;
        /// <summary>
        /// Empty here, whereas Unity removes the points of the trail.
        /// </summary>
        public void Clear() { }
    }

    public class LineRenderer : Renderer { }

    public class MeshRenderer : Renderer { }

    public static class SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };

        /// <summary>
        /// An unknown name is added here as a new layer with the next index, while Unity only knows
        /// the sorting layers defined in the project.
        /// </summary>
        public static int NameToID(string name)
        {
            if (string.IsNullOrEmpty(name))
                return 0;
            if (!names.Contains(name))
                names.Add(name);
            return names.IndexOf(name);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Unlike Unity, this still returns a disabled Camera component on an active object
            // tagged MainCamera.
            get { return Engine.AllObjects().Where(o => o.activeInHierarchy && o.CompareTag("MainCamera")).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor;

        float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>
        /// Always maps as an orthographic camera, even when orthographic is false, where Unity
        /// would use a perspective projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            float x = (position.x / Screen.width - 0.5f) * 2f * orthographicSize * Aspect;
            float y = (position.y / Screen.height - 0.5f) * 2f * orthographicSize;
            return new Vector3(c.x + x, c.y + y, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var d = position - transform.position;
            return new Vector3((d.x / (2f * orthographicSize * Aspect) + 0.5f) * Screen.width,
                (d.y / (2f * orthographicSize) + 0.5f) * Screen.height, d.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }

    public class CanvasRenderer : Component
    {
        public bool cull;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        public abstract bool OverlapPoint(Vector2 point);

        internal abstract float Bottom { get; }
        internal abstract float HalfWidth { get; }

        internal Vector2 Center
        {
            get
            {
                var s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        float Radius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public override bool OverlapPoint(Vector2 point)
        {
            return (point - Center).magnitude <= Radius;
        }

        internal override float Bottom { get { return Center.y - Radius; } }
        internal override float HalfWidth { get { return Radius; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        Vector2 Half { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }

        public override bool OverlapPoint(Vector2 point)
        {
            var d = point - Center;
            return Math.Abs(d.x) <= Half.x && Math.Abs(d.y) <= Half.y;
        }

        internal float Top { get { return Center.y + Half.y; } }
        internal override float Bottom { get { return Center.y - Half.y; } }
        internal override float HalfWidth { get { return Half.x; } }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Behaviour
    {
        public bool isKinematic;
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool simulated = true;

        readonly HashSet<Collider2D> contacts = new HashSet<Collider2D>();
        bool sleeping;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            sleeping = false;
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
        }

        public void Sleep()
        {
            sleeping = true;
            velocity = Vector2.zero;
        }

        public void WakeUp() { sleeping = false; }

        /// <summary>
        /// Moves once per frame by Time.deltaTime instead of in Unity's fixed physics step, and
        /// only lands on the tops of non-trigger box colliders, with no side contacts, no bounce
        /// and no OnCollisionExit2D.
        /// </summary>
        internal override void EngineUpdate()
        {
            if (isKinematic || !simulated || sleeping)
                return;
            float dt = Time.deltaTime;
            velocity += Physics2D.gravity * gravityScale * dt;
            transform.position += (Vector3)(velocity * dt);
            var own = GetComponent<Collider2D>();
            if (own == null)
                return;
            foreach (var other in Physics2D.ActiveColliders().OfType<BoxCollider2D>())
            {
                if (other.gameObject == gameObject || other.isTrigger)
                    continue;
                var c = own.Center;
                bool touching = Math.Abs(c.x - other.Center.x) <= other.HalfWidth + own.HalfWidth
                    && own.Bottom <= other.Top && own.Bottom >= other.Bottom;
                if (touching)
                {
                    transform.position += new Vector3(0, other.Top - own.Bottom, 0);
                    velocity = new Vector2(velocity.x * 0.5f, 0);
                    if (contacts.Add(other))
                    {
                        var collision = new Collision2D { gameObject = other.gameObject, collider = other };
                        foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                            Engine.Call(mb, "OnCollisionEnter2D", collision);
                    }
                }
                else
                    contacts.Remove(other);
            }
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        internal static IEnumerable<Collider2D> ActiveColliders()
        {
            return Engine.AllObjects().Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled && c.IsAlive).ToList();
        }

        /// <summary>The colliders whose shape holds the origin, the most recently created
        /// first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            // direction is ignored, so nothing further along the ray is found, whereas Unity casts
            // the ray and orders hits by distance from the origin.
            return ActiveColliders().Reverse().Where(c => c.OverlapPoint(origin))
                .Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point)
        {
            return ActiveColliders().Reverse().FirstOrDefault(c => c.OverlapPoint(point));
        }
    }

    public class Sprite : Object
    {
        public Rect rect = new Rect(0, 0, 100, 100);
        public Texture2D texture;
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Texture2D : Texture
    {
        public byte[] data = new byte[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Keeps the bytes undecoded and leaves width and height unchanged, whereas Unity decodes
        /// PNG or JPG data and resizes the texture to match.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            this.data = data;
            return true;
        }

        /// <summary>
        /// Returns whatever bytes were last loaded instead of encoding the pixels as Unity does.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return data;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }
}
