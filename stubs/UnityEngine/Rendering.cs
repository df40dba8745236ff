// Stand-in for the Unity engine's cameras, rendering and animation, kept as data (nothing is drawn): Camera projection math,
// Material/Shader/Texture/Mesh, renderers with per-instance copies, Animator recording the state it plays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
        public bool orthographic;
        public Rect rect = new Rect(0, 0, 1, 1);
        static IEnumerable<Camera> Live() { return FindObjectsOfType<Camera>().Where(c => c.m_enabled); }
        public static Camera main { get { return Live().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }
        public static Camera[] allCameras { get { return Live().ToArray(); } }
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        public float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } }

        // Half extents of the view at distance z in front of the camera.
        Vector2 Half(float z)
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z;
            return new Vector2(h * aspect, h);
        }
        Vector3 ViewportToLocal(Vector3 v) { var h = Half(v.z); return new Vector3((v.x * 2 - 1) * h.x, (v.y * 2 - 1) * h.y, v.z); }
        Vector3 LocalToViewport(Vector3 l)
        {
            var h = Half(l.z);
            if (h.y == 0) return new Vector3(0.5f, 0.5f, l.z);
            return new Vector3((l.x / h.x + 1) / 2, (l.y / h.y + 1) / 2, l.z);
        }
        Vector3 ToLocal(Vector3 p) { var t = transform; return Quaternion.Inverse(t.rotation) * (p - t.position); }
        Vector3 ToWorld(Vector3 l) { var t = transform; return t.position + t.rotation * l; }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ToWorld(ViewportToLocal(v)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = LocalToViewport(ToLocal(p)); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z)); }
        // From the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 s)
        {
            var near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return new Ray(near, orthographic ? transform.rotation * Vector3.forward : near - transform.position);
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        public int renderQueue = 2000;
        public static Shader Find(string name)
        {
            lock (known)
            {
                // Any name gives a shader, made on first request and reused after that, while
                // Unity's Shader.Find returns null for a shader it cannot find.
                if (!known.TryGetValue(name, out var s) || !s) known[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    public class Material : Object
    {
        internal Dictionary<string, object> props = new Dictionary<string, object>();
        int m_queue = -1;
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; m_queue = source.m_queue;
            props = new Dictionary<string, object>(source.props);
        }
        internal override Object CloneAsset() { return new Material(this); }
        public int renderQueue { get { return m_queue >= 0 ? m_queue : shader != null ? shader.renderQueue : 2000; } set { m_queue = value; } }
        // A property exists once it was set or declared (by the .mat file that made the material).
        public bool HasProperty(string name) { return props.ContainsKey(name); }
        T Get<T>(string name, T def) { return props.TryGetValue(name, out var v) && v is T t ? t : def; }
        public void SetFloat(string name, float value) { props[name] = value; }
        public float GetFloat(string name) { return props.TryGetValue(name, out var v) ? Convert.ToSingle(v is Color c ? c.r : v is Texture ? 0 : v ?? 0f) : 0f; }
        public void SetColor(string name, Color value) { props[name] = value; }
        public void SetTexture(string name, Texture value) { props[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        // Reads the size from PNG data.
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 24) return false;
            // Only the width and height of PNG data are read, and no pixels are kept. Unity also
            // decodes JPG, but here any data that does not start like a PNG returns false.
            if (bytes[0] == 0x89 && bytes[1] == 'P')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
                return true;
            }
            return false;
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector2[] m_uv2 = new Vector2[0];
        public Mesh() { }
        internal override Object CloneAsset()
        {
            return new Mesh { name = name, m_vertices = m_vertices, m_uv2 = m_uv2 };
        }
        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
        // Arrays are copied in and out, as Unity does.
        public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_shared;
        [NonSerialized] Mesh owned;
        public Mesh sharedMesh { get { return m_shared; } set { m_shared = value; } }
        // Reading .mesh makes (once) and returns this filter's own copy.
        public Mesh mesh
        {
            get
            {
                if (owned == null || owned != (object)m_shared)
                {
                    var m = m_shared ? (Mesh)m_shared.CloneAsset() : new Mesh();
                    if (m_shared) m.name = m_shared.name + " Instance";
                    m_shared = owned = m;
                }
                return m_shared;
            }
            set { m_shared = owned = value; }
        }
    }

    public class Renderer : Component
    {
        internal Material[] m_materials = new Material[0];
        HashSet<Material> owned = new HashSet<Material>();
        public bool enabled = true;
        public Material sharedMaterial { get { return m_materials.Length > 0 ? m_materials[0] : null; } set { sharedMaterials = new[] { value }; } }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = (Material[])(value ?? new Material[0]).Clone(); }
        }
        // Reading .material/.materials makes (once) and returns this renderer's own copies.
        public Material material
        {
            get { return materials.FirstOrDefault(); }
            set { m_materials = new[] { value }; owned.Add(value); }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                    if (m_materials[i] && !owned.Contains(m_materials[i]))
                    {
                        var m = new Material(m_materials[i]); m.name = m_materials[i].name + " (Instance)";
                        m_materials[i] = m; owned.Add(m);
                    }
                return (Material[])m_materials.Clone();
            }
        }
    }
    public sealed class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class AnimationClip : Object
    {
        public AnimationClip(string name) { this.name = name; }
    }
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] clips = new AnimationClip[0];
        public AnimationClip[] animationClips { get { return (AnimationClip[])clips.Clone(); } }
        public RuntimeAnimatorController(params string[] clipNames) { clips = clipNames.Select(n => new AnimationClip(n)).ToArray(); }
    }
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        // Stand-in only: what was played last, on which layer, from which normalized time.
        public string currentState { get; private set; }
        public int currentLayer { get; private set; }
        public float currentNormalizedTime { get; private set; }
        public readonly List<string> playedStates = new List<string>();
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentState = stateName; currentLayer = layer; currentNormalizedTime = normalizedTime;
            playedStates.Add(stateName);
        }
    }
}
