// Part of the Unity engine stand-in: WWW fetches through HttpClient (which honours the standard proxy
// variables) or reads a local file, and is waited on like the engine's.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly Task<byte[]> _download;
        private Texture2D _texture;

        public WWW(string url)
        {
            _download = Fetch(url);
        }

        private static async Task<byte[]> Fetch(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile)
            {
                return await File.ReadAllBytesAsync(uri.LocalPath);
            }
            if (uri == null)
            {
                return await File.ReadAllBytesAsync(url);
            }
            return await _client.GetByteArrayAsync(uri);
        }

        public bool isDone
        {
            get { return _download.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string error
        {
            get { return _download.IsFaulted ? _download.Exception.InnerException.Message : null; }
        }

        public byte[] bytes
        {
            get { return _download.IsCompletedSuccessfully ? _download.Result : new byte[0]; }
        }

        public Texture2D texture
        {
            get
            {
                // This stub reuses its first texture; Unity allocates a new Texture2D on each
                // read.
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    LoadImageIntoTexture(_texture);
                }
                return _texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public static string UnEscapeURL(string s)
        {
            return Uri.UnescapeDataString(s.Replace("+", " "));
        }

        /// <summary>
        /// Empty here; Unity's Dispose aborts an unfinished download.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
