// Stand-in for the Unity engine: assets (blank placeholders) and attributes.
// SKELETON: the engine helper completes these.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class WWWForm
    {
        public byte[] data { get { throw new NotImplementedException(); } }
        public Dictionary<string, string> headers { get { throw new NotImplementedException(); } }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SerializeField : Attribute
    {
    }
}
