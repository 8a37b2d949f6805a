// Stand-in for the Best HTTP plug-in: a small replacement written from the launcher's calls, not the real library.
// The reply to an HTTPRequest: status, headers, and the body either whole (Data) or in streamed fragments.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private readonly Dictionary<string, List<string>> _headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<byte[]> _streamedFragments = new List<byte[]>();
        private string _dataAsText;
        private Texture2D _texture;

        internal HTTPResponse(HTTPRequest request, HttpResponseMessage reply)
        {
            baseRequest = request;
            StatusCode = (int)reply.StatusCode;
            Message = reply.ReasonPhrase;
            AddHeaders(reply.Headers);
            AddHeaders(reply.Content.Headers);
        }

        public HTTPRequest baseRequest { get; private set; }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        // Nothing is cached here.
        public bool IsFromCache
        {
            get { return false; }
        }

        public bool IsStreamingFinished { get; internal set; }

        // Null for a streamed body: that comes through GetStreamedFragments.
        public byte[] Data { get; internal set; }

        public string DataAsText
        {
            get
            {
                if (Data == null)
                {
                    return string.Empty;
                }
                if (_dataAsText == null)
                {
                    _dataAsText = Encoding.UTF8.GetString(Data);
                }
                return _dataAsText;
            }
        }

        // Made on first use, on the main thread where the callers read it.
        public Texture2D DataAsTexture2D
        {
            get
            {
                if (Data == null)
                {
                    return null;
                }
                if (_texture == null)
                {
                    _texture = new Texture2D(0, 0);
                    _texture.LoadImage(Data);
                }
                return _texture;
            }
        }

        // Header names are matched without regard to case; null when the header is absent.
        public List<string> GetHeaderValues(string name)
        {
            List<string> values;
            if (!_headers.TryGetValue(name, out values))
            {
                return null;
            }
            return values;
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values = GetHeaderValues(name);
            return values == null ? null : values[0];
        }

        // The fragments that arrived since the last call, or null when none did.
        public List<byte[]> GetStreamedFragments()
        {
            lock (_streamedFragments)
            {
                if (_streamedFragments.Count == 0)
                {
                    return null;
                }
                List<byte[]> fragments = new List<byte[]>(_streamedFragments);
                _streamedFragments.Clear();
                return fragments;
            }
        }

        internal void AddStreamedFragment(byte[] fragment)
        {
            lock (_streamedFragments)
            {
                _streamedFragments.Add(fragment);
            }
        }

        internal bool HasStreamedFragments()
        {
            lock (_streamedFragments)
            {
                return _streamedFragments.Count > 0;
            }
        }

        private void AddHeaders(HttpHeaders headers)
        {
            foreach (KeyValuePair<string, IEnumerable<string>> header in headers)
            {
                _headers[header.Key] = new List<string>(header.Value);
            }
        }
    }
}
