// Stands in for the Unity engine's WWW: downloads http(s) and file:// URLs for real.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> download;

        public WWW(string url) { download = Task.Run(() => Fetch(url)); }

        private static Task<byte[]> Fetch(string url)
        {
            var uri = new Uri(url);
            return uri.IsFile ? File.ReadAllBytesAsync(uri.LocalPath) : client.GetByteArrayAsync(uri);
        }

        public bool isDone { get { return download.IsCompleted; } }
        public string error { get { return download.IsFaulted ? download.Exception.InnerException.Message : null; } }
        public string text { get { return Encoding.UTF8.GetString(download.Result); } }

        public Texture2D texture
        {
            get
            {
                var image = ImageResult.FromMemory(download.Result);
                // Keeps only the size, unlike Unity, whose texture holds the pixels.
                return new Texture2D(image.Width, image.Height);
            }
        }

        // The download holds no native buffers here
        public void Dispose() { }
    }
}
