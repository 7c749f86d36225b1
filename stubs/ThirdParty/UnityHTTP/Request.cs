// Stand-in for UnityHTTP's Request and Response: a real HTTP request whose callback runs on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

namespace UnityHTTP
{
    public class Request
    {
        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false })
        {
            Timeout = TimeSpan.FromSeconds(10)
        };

        private readonly string _method;
        private readonly string _uri;
        private readonly byte[] _body;
        private readonly Dictionary<string, string> _headers;

        // Null until the request is done, and null after a failure.
        public Response response;

        public Request(string method, string uri)
        {
            _method = method.ToUpperInvariant();
            _uri = uri;
        }

        // The form's bytes and headers are taken now, on the caller's thread.
        public Request(string method, string uri, WWWForm form) : this(method, uri)
        {
            _body = form.data;
            _headers = new Dictionary<string, string>(form.headers);
        }

        // Sends on a background task; the callback comes on the main thread in a later frame.
        public void Send(Action<Request> callback)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (var message = new HttpRequestMessage(new HttpMethod(_method), _uri))
                    {
                        if (_body != null)
                        {
                            message.Content = new ByteArrayContent(_body);
                            foreach (var h in _headers)
                            {
                                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                                {
                                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                            }
                        }
                        using (var reply = await Client.SendAsync(message))
                        {
                            response = new Response(await reply.Content.ReadAsByteArrayAsync());
                        }
                    }
                }
                catch (Exception)
                {
                    response = null;
                }
                UnityEngine.Engine.Post(() => callback?.Invoke(this));
            });
        }
    }

    public class Response
    {
        private readonly byte[] _bytes;

        internal Response(byte[] bytes)
        {
            _bytes = bytes;
        }

        // The body as UTF-8 text.
        public string Text
        {
            get { return System.Text.Encoding.UTF8.GetString(_bytes); }
        }
    }
}
