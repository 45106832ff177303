// Stand-in for the Unity engine: materials, renderers, route lines, text meshes, cameras, animation and sound clips.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
        public Texture mainTexture;

        public Material(Shader shader) { name = shader != null ? shader.name : "Default-Material"; }
        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            mainTexture = source.mainTexture;
        }
        public Color color { get => colors["_Color"]; set => colors["_Color"] = value; }
        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
    }

    public class Renderer : Component
    {
        Material shared;
        bool ownsMaterial;
        public bool enabled = true;

        /// <summary>The renderer's own copy of its material, made on first use, as the engine does.</summary>
        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    shared = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material((Shader)null);
                    ownsMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }

        /// <summary>Size of the drawn shape in local units: a unit cube, unless the object shows text.</summary>
        internal virtual Vector3 LocalSize
        {
            get
            {
                TextMesh text = GetComponent<TextMesh>();
                if (text == null) return Vector3.one;
                string[] lines = (text.text ?? string.Empty).Split('\n');
                return new Vector3(lines.Max(l => l.Length) * TextMesh.CharWidth, lines.Length * TextMesh.LineHeight, 0);
            }
        }
        /// <summary>
        /// Bounds come from a unit cube, a flat square or a character count here, not from the
        /// mesh, sprite or font as in Unity.
        /// </summary>
        public Bounds bounds => Bounds.Around(transform, Vector3.zero, LocalSize);

        /// <summary>Enabled, active, and its centre is in front of an enabled camera and inside its screen.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return false;
                // Only the centre of the bounds is tested here, and only against game cameras;
                // Unity counts a renderer as visible when any part of its bounds is in view of any
                // camera, the scene view included.
                Vector3 c = bounds.center;
                return Camera.Enabled().Any(cam =>
                {
                    Vector3 s = cam.WorldToScreenPoint(c);
                    return s.z > 0 && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
                });
            }
        }

        internal override void AfterClone(Dictionary<Object, Object> map) => ownsMaterial = false;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        internal override Vector3 LocalSize => new Vector3(1, 1, 0);
    }

    public enum LineTextureMode { Stretch, Tile }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth = 1, endWidth = 1;
        public bool useWorldSpace = true;
        public LineTextureMode textureMode;

        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        internal override void AfterClone(Dictionary<Object, Object> map) { base.AfterClone(map); points = (Vector3[])points.Clone(); }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        internal const float CharWidth = 0.5f, LineHeight = 1f;
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public float depth;

        internal static IEnumerable<Camera> Enabled() =>
            EngineHost.AllObjects(false).SelectMany(g => g.components.OfType<Camera>()).Where(c => !c.destroyed && c.enabled);
        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => Enabled().FirstOrDefault(c => c.CompareTag("MainCamera"));

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        /// <summary>Perspective projection from the camera's transform: pixels, and z the depth along its view.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The projection is always perspective here, so orthographicSize has no effect; Unity
            // uses an orthographic projection for orthographic cameras.
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Math.Abs(l.z) < 1e-6f) l.z = 1e-6f;
            float nx = l.x / (l.z * TanHalf * Aspect), ny = l.y / (l.z * TanHalf);
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, l.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / Screen.width * 2 - 1, ny = position.y / Screen.height * 2 - 1;
            var d = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }

    public enum WrapMode { Default, Once, Loop }

    public class AnimationClip : Object
    {
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        public AnimationClip clip;
        public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;
    }

    public class AudioClip : Object { }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] keys;
        /// <summary>
        /// Keys carry no tangents here, so every curve eases flat through its keys; Unity's keys
        /// have in and out tangents that shape each segment.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        /// <summary>Hermite with flat tangents between the keys around t; the end values outside them.</summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (t > keys[i].time) continue;
                Keyframe a = keys[i - 1], b = keys[i];
                float u = (t - a.time) / (b.time - a.time);
                return a.value + (b.value - a.value) * u * u * (3 - 2 * u);
            }
            return keys[keys.Length - 1].value;
        }
    }
}
