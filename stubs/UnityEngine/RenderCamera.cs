// Stand-in for Unity's rendering (Camera with simple projection maths, Material, Shader, Renderer, Graphics, GL):
// state is kept, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);
        /// <summary>
        /// Always starts at 0,0 and ignores rect.x and rect.y, unlike Unity, which offsets the
        /// pixel rect by the viewport origin; ScreenToViewportPoint and the other screen
        /// conversions likewise leave that offset out.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        float? aspectSet;
        public float aspect { get => aspectSet ?? (float)pixelWidth / Math.Max(1, pixelHeight); set => aspectSet = value; }
        public void ResetAspect() => aspectSet = null;

        /// <summary>The first enabled camera tagged MainCamera, as in Unity.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.gameObject.tag == "MainCamera");
        public void Render() { }

        // Half extents of the view at distance z from the camera.
        Vector2 Half(float z) => orthographic ? new Vector2(orthographicSize * aspect, orthographicSize)
            : new Vector2(z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect, z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var hh = Half(l.z);
            return new Vector3(hh.x == 0 ? 0.5f : (l.x / hh.x + 1) / 2, hh.y == 0 ? 0.5f : (l.y / hh.y + 1) / 2, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var hh = Half(v.z);
            return transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * hh.x, (v.y * 2 - 1) * hh.y, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { var v = WorldToViewportPoint(p); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Math.Max(1, pixelWidth), s.y / Math.Max(1, pixelHeight), s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
    }

    public class Shader : Object
    {
        public Shader() { }
        /// <summary>
        /// Gives a new shader for any name, unlike Unity, which returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); renderQueue = source.renderQueue; name = source.name; }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1, 1);
        T Get<T>(string n, T def) => props.TryGetValue(n, out var v) && v is T t ? t : def;
        /// <summary>
        /// True only after a Set call for that name, unlike Unity, which checks the properties the
        /// shader declares.
        /// </summary>
        public bool HasProperty(string n) => props.ContainsKey(n);
        public void SetTexture(string n, Texture t) => props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetFloat(string n, float f) => props[n] = f;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int i) => props[n] = (float)i;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetColor(string n, Color c) => props[n] = c;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public Vector4 GetVector(string n) => Get(n, default(Vector4));
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
        public bool SetPass(int pass) => true;
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;
        bool instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get; set; }
        /// <summary>Like Unity, the first access gives this renderer its own copies of the materials (a blank one when it has none).</summary>
        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material() };
                if (!instanced) { m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
                return m_Materials;
            }
            set { m_Materials = value ?? new Material[0]; instanced = true; }
        }
        public Material material { get => materials[0]; set => materials = new[] { value }; }
        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
    }

    public class MeshRenderer : Renderer { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;
    }

    public static class GL
    {
        public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1, LINE_STRIP = 2;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void LoadIdentity() { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Vertex(Vector3 v) { }
        public static void Color(Color c) { }
        public static void Flush() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
