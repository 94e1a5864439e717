// Stand-in for Unity's UnityEngine.WWW (engine not available here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Reads file:// URLs (and plain paths) at once. There is no network here: any other URL ends at once
    /// with the error "no network" and no data.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            try
            {
                string path = null;
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(new Uri(url).LocalPath);
                else if (!url.Contains("://")) path = url;
                if (path == null) error = "no network";
                else if (!File.Exists(path)) error = "Cannot open file: " + path;
                else _bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public override bool keepWaiting { get { return !isDone; } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                LoadImageIntoTexture(t);
                return t;
            }
        }

        /// <summary>Sizes the texture to the image; data that is no image gives Unity's 8x8 placeholder.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (!texture.LoadImage(_bytes)) texture.Resize(8, 8);
        }

        public void Dispose() { }
    }
}
