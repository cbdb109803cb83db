// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// Assets and render-side components as plain state: Texture/Texture2D (real pixel storage), Sprite, Material,
// TextAsset, Renderer/MeshRenderer, Camera, AudioClip/AudioSource (recording what was played).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        [SerializeField] protected int _width, _height;
        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;
        public TextureFormat format { get; private set; }
        /// <summary>Number of Apply() calls (the stand-in uploads nothing).</summary>
        public int AppliedCount { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap argument is ignored, so only a single level of pixels is kept, unlike Unity,
        /// which allocates a mip chain when mipmap is true; the format is stored, but pixels are
        /// always held as Color values whatever format is given.
        /// </summary>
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

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            _pixels[y * _width + x] = color;
        }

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

        public void Apply() { AppliedCount++; }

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

        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class Shader : Object
    {
    }

    public class Material : Object
    {
        [SerializeField] Color _color = Color.white;
        [SerializeField] Texture _mainTexture;
        public Shader shader { get; set; }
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
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        /// <summary>Settable, so the host can provide the asset's contents.</summary>
        public string text { get { return _text; } set { _text = value ?? ""; } }
        public override string ToString() { return text; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material _material;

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
        [NonSerialized] bool _ownMaterial;
    }

    public sealed class MeshRenderer : Renderer { }

    public enum TransparencySortMode { Default, CustomAxis = 3 }

    /// <summary>Identity-like projection: world (x, y) = screen (x, y); screen z = distance from the camera
    /// along z (world z = camera z + screen z).</summary>
    public sealed class Camera : Behaviour
    {
        public Rendering.OpaqueSortMode opaqueSortMode { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }

        /// <summary>
        /// Unlike Unity, which maps points through the camera's projection, viewport and rotation,
        /// this stub returns x and y unchanged and only offsets z by the camera's position,
        /// ignoring its rotation and field of view.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, transform.position.z + p.z); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x, p.y, p.z - transform.position.z); }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing; records each played clip's name in AudioSource.PlayedClips (and the instance's Played).</summary>
    public sealed class AudioSource : Behaviour
    {
        /// <summary>Names of every clip played by any AudioSource, in order (cleared by Engine.Reset).</summary>
        public static readonly List<string> PlayedClips = new List<string>();
        [NonSerialized] public readonly List<string> Played = new List<string>();

        void Record(AudioClip c)
        {
            string n = c == null ? "" : c.name;
            PlayedClips.Add(n);
            Played.Add(n);
        }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Record(c); }
        public void Stop() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1 }
}
