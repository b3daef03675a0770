// Stand-in for the engine's rendering types: cameras, lights, materials, textures, renderers,
// particles and text meshes keep their values; nothing is drawn. A camera sends OnRenderImage to
// the scripts on its object each frame, as an image effect would receive it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float[] layerCullDistances = new float[32];
        // Null renders to the screen.
        public RenderTexture targetTexture;
        readonly RenderTexture source = new RenderTexture(), screen = new RenderTexture();

        internal void Render()
        {
            if (!enabled) return;
            foreach (var mb in GetComponents<MonoBehaviour>())
                if (mb.enabled) Engine.Call(mb, "OnRenderImage", new object[] { source, targetTexture ?? screen }, false);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static bool fog;
        public static float ambientIntensity = 1f;
    }

    public class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new shader with the given name, unlike Unity, which returns
        /// null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { this.shader = shader; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The material of the last blit into this texture.
        /// </summary>
        public Material lastBlitMaterial { get; internal set; }
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            // This stub only records the material on the destination and draws no pixels. A null
            // destination, which Unity takes as the screen, records nothing here.
            if (dest != null) dest.lastBlitMaterial = mat;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored here, while Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class TextAsset : Object
    {
        public string text = string.Empty;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public int sortingOrder;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public float startLifetime = 5f;
        public bool playOnAwake = true;
        bool playing;
        bool started;

        bool Playing
        {
            get
            {
                if (!started) { started = true; playing = playOnAwake; }
                return playing;
            }
        }

        public bool isPlaying => Playing;
        public bool isStopped => !Playing;

        public void Play(bool withChildren = true) { started = true; playing = true; }
        public void Stop(bool withChildren = true) { started = true; playing = false; }
    }

    public class Canvas : Behaviour { }

    public static class Gizmos
    {
        public static Color color = Color.white;

        /// <summary>
        /// Drawn only in the editor's scene view, which the stand-in has not.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>
    /// A download, waited for by yielding it; one that fails, a bad address too, gives no bytes.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> download;

        public WWW(string url) { download = Task.Run(() => client.GetByteArrayAsync(url)); }

        public override bool keepWaiting => !download.IsCompleted;

        byte[] Bytes => download.IsCompletedSuccessfully ? download.Result : new byte[0];

        public string text => System.Text.Encoding.UTF8.GetString(Bytes);

        /// <summary>
        /// The image's size from a PNG header.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                var b = Bytes;
                if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return new Texture2D(0, 0);
                int Read(int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
                return new Texture2D(Read(16), Read(20));
            }
        }
    }
}
