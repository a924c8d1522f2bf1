// Stand-in for the engine's rendering objects (Texture, Sprite, Shader, Material, Camera, RenderTexture, Graphics, CommandBuffer,
// Gizmos): plain objects that keep what they are given; Camera projects with a plain model; no pixels: a render texture keeps
// the list of what was drawn into it. Each frame the loop runs every camera's OnRenderImage chain and the OnDrawGizmos pass.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public partial class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        public bool isSupported => true;
        /// <summary>Every shader the code asks for by name is a blank placeholder of that name.</summary>
        public static Shader Find(string name)
        {
            if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>A material: its shader and a property store (colours, floats, vectors, textures).</summary>
    public partial class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public Color GetColor(string name) => m_Props.TryGetValue(name, out var v) && v is Color c ? c : default;
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public float GetFloat(string name) => m_Props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public Vector4 GetVector(string name) => m_Props.TryGetValue(name, out var v) && v is Vector4 f ? f : default;
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public Texture GetTexture(string name) => m_Props.TryGetValue(name, out var v) ? v as Texture : null;
    }

    /// <summary>A camera with a plain projection: it maps world points to screen pixels and back; it renders nothing.</summary>
    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        /// <summary>Where the camera's image ends up; null is the screen.</summary>
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public int pixelWidth => Mathf.RoundToInt(Screen.width * rect.width);
        public int pixelHeight => Mathf.RoundToInt(Screen.height * rect.height);
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        Vector2 HalfExtents(float z) => orthographic
            ? new Vector2(orthographicSize * aspect, orthographicSize)
            : new Vector2(z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect, z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var h = HalfExtents(local.z);
            if (h.x == 0f || h.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / h.x * 0.5f + 0.5f, local.y / h.y * 0.5f + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var h = HalfExtents(v.z);
            var local = new Vector3((v.x - 0.5f) * 2f * h.x, (v.y - 0.5f) * 2f * h.y, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3((p.x - rect.x * Screen.width) / pixelWidth, (p.y - rect.y * Screen.height) / pixelHeight, p.z);
        public Ray ScreenPointToRay(Vector3 p)
        {
            var v = ScreenToViewportPoint(p);
            var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            var dir = orthographic ? transform.forward : (near - transform.position).normalized;
            return new Ray(near, dir);
        }

#pragma warning disable CA2255 // the stand-in joins the player loop as soon as it is loaded
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void HookLoop() { EngineLoop.onRender += RenderAll; }
#pragma warning restore CA2255
        static readonly Dictionary<Type, MethodInfo> s_OnRenderImage = new Dictionary<Type, MethodInfo>();
        static void RenderAll()
        {
            foreach (var cam in allCameras.OrderBy(c => c.depth)) cam.Render();
            Gizmos.DrawAll();
            GUI.DrawAll();
        }

        /// <summary>Renders the camera's image (a blank texture named after the camera) and hands it through the
        /// OnRenderImage(source, destination) of the camera's scripts in order; the last one writes targetTexture.</summary>
        public void Render()
        {
            var effects = GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled && OnRenderImageOf(m.GetType()) != null).ToArray();
            if (effects.Length == 0) return;
            var src = RenderTexture.GetTemporary(pixelWidth, pixelHeight, 24);
            src.name = name; src.draws.Clear();
            for (int i = 0; i < effects.Length; i++)
            {
                var dst = i == effects.Length - 1 ? targetTexture : RenderTexture.GetTemporary(src.width, src.height, 0);
                try { OnRenderImageOf(effects[i].GetType()).Invoke(effects[i], new object[] { src, dst }); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                RenderTexture.ReleaseTemporary(src);
                src = dst;
            }
        }
        static MethodInfo OnRenderImageOf(Type type)
        {
            if (s_OnRenderImage.TryGetValue(type, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
            return s_OnRenderImage[type] = m;
        }
    }

    /// <summary>One drawing into a render texture: a full-screen blit of a texture through a material pass, or a renderer
    /// drawn with a material. The material is a copy of its state at the time of drawing.</summary>
    public struct RenderCall
    {
        public Texture source;
        public Renderer renderer;
        public Material material;
        public int pass;
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_Free = new List<RenderTexture>();
        public int depth { get; set; }
        /// <summary>What was drawn into it since it was last cleared or blitted to, in order.</summary>
        public readonly List<RenderCall> draws = new List<RenderCall>();
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        /// <summary>A free pooled texture of that size and depth, or a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0)
        {
            var rt = s_Free.FirstOrDefault(t => t.width == width && t.height == height && t.depth == depthBuffer && t);
            if (rt == null) return new RenderTexture(width, height, depthBuffer) { name = "TempBuffer" };
            s_Free.Remove(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !s_Free.Contains(temp)) s_Free.Add(temp); }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null, -1);
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest, mat, -1);
        /// <summary>Draws source over the whole of dest through the material's pass (-1: every pass); the material reads
        /// source as _MainTex. A null dest is the screen.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
            if (mat != null) mat.SetTexture("_MainTex", source);
            if (dest == null) return;
            dest.draws.Clear();
            dest.draws.Add(new RenderCall { source = source, material = mat != null ? new Material(mat) : null, pass = pass });
        }
        public static void ExecuteCommandBuffer(Rendering.CommandBuffer buffer) { foreach (var c in buffer.m_Commands.ToArray()) c(); }
    }

    /// <summary>Gizmos: each frame the loop calls every live script's OnDrawGizmos; what they draw is kept in drawn.</summary>
    public static class Gizmos
    {
        public struct Shape
        {
            public string kind;
            public Color color;
            public Vector3[] points;
            public float radius;
        }
        public static Color color { get; set; } = Color.white;
        /// <summary>The shapes of the last gizmo pass, in drawing order.</summary>
        public static readonly List<Shape> drawn = new List<Shape>();
        public static void DrawLine(Vector3 from, Vector3 to) => Add("line", 0f, from, to);
        public static void DrawRay(Vector3 from, Vector3 direction) => Add("ray", 0f, from, from + direction);
        public static void DrawSphere(Vector3 center, float radius) => Add("sphere", radius, center);
        static void Add(string kind, float radius, params Vector3[] points) => drawn.Add(new Shape { kind = kind, color = color, points = points, radius = radius });
        internal static void DrawAll()
        {
            drawn.Clear();
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.isActiveAndEnabled && EngineLoop.HasMethod(mb.GetType(), "OnDrawGizmos")) { color = Color.white; EngineLoop.Invoke(mb, "OnDrawGizmos"); }
        }
    }
}

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        internal RenderTexture m_Texture;
        public RenderTargetIdentifier(RenderTexture tex) { m_Texture = tex; }
        public static implicit operator RenderTargetIdentifier(RenderTexture tex) => new RenderTargetIdentifier(tex);
    }

    /// <summary>A list of drawing commands kept until Graphics.ExecuteCommandBuffer runs them in order.</summary>
    public class CommandBuffer
    {
        internal readonly List<Action> m_Commands = new List<Action>();
        RenderTexture m_Target;
        public void SetRenderTarget(RenderTargetIdentifier rt) => m_Commands.Add(() => m_Target = rt.m_Texture);
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) => m_Commands.Add(() => { if (clearColor) m_Target?.draws.Clear(); });
        public void DrawRenderer(Renderer renderer, Material material) => DrawRenderer(renderer, material, 0, -1);
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) =>
            m_Commands.Add(() => m_Target?.draws.Add(new RenderCall { renderer = renderer, material = material != null ? new Material(material) : null, pass = shaderPass }));
        public void Release() => m_Commands.Clear();
    }
}
