// Stand-in for the Unity engine (UnityEngine): plain in-memory objects, no rendering.
// WWW loads local files only (a path or a file:// URL); any other URL ends with an error (there is no
// network). It is done one frame after it was created. A PNG/JPEG becomes a Texture2D of the image's
// size (read from its header; pixels are not decoded).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int _startFrame;
        readonly byte[] _bytes;
        readonly string _error;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            _startFrame = Time.frameCount;
            string path = LocalPath(url);
            if (path == null) { _error = "Cannot connect to destination host (no network in the stand-in): " + url; return; }
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                _error = "Couldn't open file " + path + ": " + ex.Message;
            }
        }

        static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { return new Uri(url).LocalPath; } catch (UriFormatException) { return url.Substring(7); }
            }
            int scheme = url.IndexOf("://", StringComparison.Ordinal);
            if (scheme > 0) return null;
            return url;
        }

        public bool isDone { get { return Time.frameCount > _startFrame; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { return isDone ? _error : null; } }

        /// <summary>A new texture each call, as Unity; 8x8 when the data is not a PNG/JPEG.</summary>
        public Texture2D texture
        {
            get
            {
                int w = 8, h = 8;
                if (isDone && _bytes != null) ImageSize(_bytes, ref w, ref h);
                return new Texture2D(w, h, TextureFormat.ARGB32, false) { name = Path.GetFileName(url ?? "") };
            }
        }

        public void Dispose() { }

        static void ImageSize(byte[] b, ref int w, ref int h)
        {
            // PNG: signature, then IHDR with big-endian width and height at 16..23
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return;
            }
            // JPEG: walk the markers to a start-of-frame (SOF0..SOF15 except DHT/JPG/DAC)
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < b.Length)
                {
                    if (b[i] != 0xFF) { i++; continue; }
                    int marker = b[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (b[i + 2] << 8) | b[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (b[i + 5] << 8) | b[i + 6];
                        w = (b[i + 7] << 8) | b[i + 8];
                        return;
                    }
                    i += 2 + len;
                }
            }
        }
    }
}
