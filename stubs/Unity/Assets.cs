// Stand-in for the Unity engine: assets (blank placeholders), WWW/WWWForm, attributes and exceptions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; } = 2;
        public int height { get; set; } = 2;
    }

    public class Texture2D : Texture
    {
        private Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 2, 2);
    }

    // A url-encoded form body (k=v&k=v, in the order fields were added).
    public class WWWForm
    {
        private readonly StringBuilder _body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_body.Length > 0) _body.Append('&');
            _body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(_body.ToString()); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    // Reads a local file (a path or a file:// URL) at once; other URLs are not served.
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            try
            {
                var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                error = e.Message;
                bytes = new byte[0];
            }
        }

        public string url { get; }
        /// <summary>
        /// isDone is fixed at true because the constructor reads the file at once, whereas Unity's
        /// WWW loads asynchronously and also downloads http and https URLs, which here end in an
        /// error and empty bytes.
        /// </summary>
        public bool isDone { get { return true; } }
        public byte[] bytes { get; }
        public string error { get; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }

        public void Dispose()
        {
        }
    }

    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SelectionBaseAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped here, whereas Unity's RangeAttribute keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
