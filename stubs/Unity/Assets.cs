// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// Assets and render-side components as plain state: Texture/Texture2D (real pixel storage), Sprite, Material,
// TextAsset, Renderer/MeshRenderer, Collider, Camera, AudioClip/AudioSource (recording what was played).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        [SerializeField] protected int _width, _height;
        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;
        public TextureFormat format { get; private set; }
        /// <summary>Number of Apply() calls (the stand-in uploads nothing).</summary>
        public int AppliedCount { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must not be negative");
            _width = width; _height = height; this.format = format;
            _pixels = new Color[width * height];
            // Unity fills a new texture with an opaque-ish grey-white; white is a fine stand-in
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Color.white;
        }

        public override int width { get { return _width; } set { throw new UnityException("Texture2D.width is read-only"); } }
        public override int height { get { return _height; } set { throw new UnityException("Texture2D.height is read-only"); } }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, _width - 1); y = Mathf.Clamp(y, 0, _height - 1);
            return _pixels[y * _width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = color;
        }

        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > _width || y + blockHeight > _height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(_pixels, (y + j) * _width + x, r, j * blockWidth, blockWidth);
            return r;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length)
                throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32()
        {
            var r = new Color32[_pixels.Length];
            for (int i = 0; i < r.Length; i++) r[i] = _pixels[i];
            return r;
        }

        public void Apply() { AppliedCount++; }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { AppliedCount++; }

        public bool Resize(int w, int h)
        {
            _width = w; _height = h; _pixels = new Color[w * h];
            return true;
        }

        internal override Object ShallowCopy()
        {
            var c = (Texture2D)base.ShallowCopy();
            c._pixels = (Color[])_pixels.Clone();
            return c;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
    }

    public sealed class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        [SerializeField] Color _color = Color.white;
        [SerializeField] Texture _mainTexture;
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; _color = source._color; _mainTexture = source._mainTexture; name = source.name;
        }
        public Material() { }

        public Color color { get { return _color; } set { _color = value; } }
        public Texture mainTexture { get { return _mainTexture; } set { _mainTexture = value; } }
    }

    public class TextAsset : Object
    {
        string _text = "";
        byte[] _bytes;
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        /// <summary>Settable, so the host can provide the asset's contents.</summary>
        public string text { get { return _text; } set { _text = value ?? ""; _bytes = null; } }
        public byte[] bytes { get { return _bytes ?? System.Text.Encoding.UTF8.GetBytes(_text); } set { _bytes = value; _text = value == null ? "" : System.Text.Encoding.UTF8.GetString(value); } }
        public override string ToString() { return text; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material _material;
        [SerializeField] bool _enabled = true;
        [SerializeField] Material[] _materials;
        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible { get { return _enabled && gameObject.activeInHierarchy; } }

        /// <summary>As Unity: reading .material gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (_material == null) _material = new Material();
                else if (!_ownMaterial) { _material = new Material(_material); }
                _ownMaterial = true;
                return _material;
            }
            set { _material = value; _ownMaterial = true; }
        }

        public Material sharedMaterial { get { return _material; } set { _material = value; _ownMaterial = false; } }
        public Material[] materials { get { return _materials ?? (_material == null ? new Material[0] : new[] { material }); } set { _materials = value; } }
        public Material[] sharedMaterials { get { return materials; } set { _materials = value; } }
        [NonSerialized] bool _ownMaterial;
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public sealed class MeshFilter : Component { }

    public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>Identity-like projection: world (x, y) = screen (x, y); screen z = distance from the camera
    /// along z (world z = camera z + screen z).</summary>
    public sealed class Camera : Behaviour
    {
        public Rendering.OpaqueSortMode opaqueSortMode { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        public Vector3 transparencySortAxis { get; set; } = Vector3.forward;
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera tagged "MainCamera", in an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var o in Engine.FindObjects(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var l = new List<Camera>();
                foreach (var o in Engine.FindObjects(typeof(Camera))) if (((Camera)o).enabled) l.Add((Camera)o);
                return l.ToArray();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, transform.position.z + p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x, p.y, p.z - transform.position.z); }
        public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(new Vector3(p.x, p.y, transform.position.z), Vector3.forward); }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>No physics world: rays hit nothing.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    /// <summary>Plays nothing; records each played clip's name in AudioSource.PlayedClips (and the instance's Played).</summary>
    public sealed class AudioSource : Behaviour
    {
        /// <summary>Names of every clip played by any AudioSource, in order (cleared by Engine.Reset).</summary>
        public static readonly List<string> PlayedClips = new List<string>();
        [NonSerialized] public readonly List<string> Played = new List<string>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        [NonSerialized] float _endTime = -1f;
        [NonSerialized] bool _paused;

        public bool isPlaying
        {
            get
            {
                if (_endTime < 0f || _paused) return false;
                return loop || Time.time < _endTime;
            }
        }

        void Record(AudioClip c)
        {
            string n = c == null ? "" : c.name;
            PlayedClips.Add(n);
            Played.Add(n);
        }

        public void Play()
        {
            if (clip == null) return;
            Record(clip);
            _paused = false;
            _endTime = Time.time + Math.Max(clip.length, 0f);
        }

        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Record(c); }
        public void Stop() { _endTime = -1f; _paused = false; }
        public void Pause() { _paused = true; }
        public void UnPause() { _paused = false; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { if (c != null) PlayedClips.Add(c.name); }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }
}
