// Stand-in for Unity: built-in components kept as plain state (Camera, Renderer, SpriteRenderer, LineRenderer, colliders, Physics2D picking, Animator, Animation, Light, AudioSource).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_cameras = new List<Camera>();
        public Camera() { s_cameras.Add(this); }
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>
        /// These are always the whole screen; Unity narrows them by the camera's viewport rect.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera tagged "MainCamera" (null when there is none, as in Unity).</summary>
        public static Camera main
        {
            get
            {
                s_cameras.RemoveAll(c => !c);
                return s_cameras.FirstOrDefault(c => c.enabled && c.gameObject != null && !c.gameObject.m_asset && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
            }
        }

        // Half the view's height and width at distance z in world units.
        Vector2 halfView(float z)
        {
            float hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Math.PI / 360.0) * z;
            return new Vector2(hh * aspect, hh);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 half = halfView(p.z);
            var local = new Vector3((p.x / pixelWidth * 2f - 1f) * half.x, (p.y / pixelHeight * 2f - 1f) * half.y, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            Vector2 half = halfView(local.z);
            return new Vector3((local.x / half.x + 1f) / 2f * pixelWidth, (local.y / half.y + 1f) / 2f * pixelHeight, local.z);
        }
        public Ray ScreenPointToRay(Vector3 p)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
            Vector3 far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Renderer : Component
    {
        Material m_material;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        // Reading material gives this renderer its own copy, as in Unity.
        public Material material
        {
            get { if (m_material == null && sharedMaterial != null) m_material = new Material(sharedMaterial); return m_material ?? sharedMaterial; }
            set { m_material = value; sharedMaterial = value; }
        }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get { return SortingLayer.IDToName(sortingLayerID); } set { sortingLayerID = SortingLayer.NameToID(value); } }
        public int sortingOrder { get; set; }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                Vector3 s = transform.lossyScale;
                // The size is only scaled, not rotated, so a rotated sprite gets a smaller box
                // than Unity's world bounds, which enclose the rotated sprite.
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), 0));
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        /// <summary>
        /// There is room for exactly two points, and an index of 2 or more throws; in Unity,
        /// positionCount sets how many points there are.
        /// </summary>
        Vector3[] m_positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        // The point in the collider's local space lies within the box.
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Math.Abs(local.x - offset.x) <= size.x / 2f + 1e-5f && Math.Abs(local.y - offset.y) <= size.y / 2f + 1e-5f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static IEnumerable<Collider2D> colliders(int layerMask)
        {
            return StandIn.allObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled);
        }

        // Every enabled 2D collider that the ray passes through, nearest first (the ray meets each collider's z plane).
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray) { return GetRayIntersectionAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in colliders(layerMask))
            {
                float z = c.transform.position.z, d = 0f;
                if (Math.Abs(ray.direction.z) > 1e-6f) d = (z - ray.origin.z) / ray.direction.z;
                if (d < 0f || d > distance) continue;
                Vector3 p = ray.GetPoint(d);
                if (c.OverlapPoint(p)) hits.Add(new RaycastHit2D { collider = c, point = p, distance = d, fraction = float.IsInfinity(distance) ? 0f : d / distance });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>The name of the state last played (the stand-in has no controller).</summary>
        public string currentState { get; private set; } = "";
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        /// <summary>
        /// Only the name is kept; layer and normalizedTime are ignored and nothing animates, unlike
        /// Unity's Animator.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
        public void PlayInFixedTime(string stateName) { Play(stateName); }
    }

    public sealed class AnimationClip : Object
    {
    }

    public sealed class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        AnimationClip m_clip;
        /// <summary>The default clip; a blank one named after the object when none was set.</summary>
        public AnimationClip clip
        {
            get { if (m_clip == null) { m_clip = new AnimationClip { name = name }; } return m_clip; }
            set { m_clip = value; }
        }
        public AnimationState this[string n]
        {
            get
            {
                if (!m_states.TryGetValue(n, out AnimationState s))
                {
                    if (n != clip.name) return null;
                    m_states[n] = s = new AnimationState { clip = clip };
                }
                return s;
            }
        }
        public IEnumerator GetEnumerator() { return m_states.Values.ToList().GetEnumerator(); }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioSource : Behaviour
    {
        bool m_playing;
        float m_start;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        // A clip plays for its length (a looped one until stopped).
        public bool isPlaying { get { return m_playing && clip != null && isActiveAndEnabled && (loop || Time.time - m_start < clip.length); } }
        /// <summary>
        /// No sound plays: Play only records the start time, so isPlaying turns false once
        /// Time.time passes the clip's length, rather than following real playback as in Unity.
        /// </summary>
        public void Play() { m_playing = clip != null; m_start = Time.time; }
        public void Stop() { m_playing = false; }
    }
}
