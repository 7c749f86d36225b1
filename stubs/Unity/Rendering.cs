// Stand-in for the Unity engine: cameras, lights, renderers, materials, particles, animation and sound
// (they hold their values and draw or play nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's rendering, particle, animation and audio classes as plain holders of
    /// values: setters store, getters read back, and the calls that would draw, animate or play
    /// only record what they were given.
    /// </summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;

        // The enabled camera on the active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                var go = GameObject.FindWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public abstract class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;

        // Reading gives this renderer its own copy of the material, as Unity does (clones copy again).
        public Material material
        {
            get
            {
                if (_material == null || _material._instanceOf != this) _material = new Material(_material) { _instanceOf = this };
                return _material;
            }
            set { _material = value; }
        }

        public MaterialPropertyBlock propertyBlock { get; private set; }

        public void SetPropertyBlock(MaterialPropertyBlock block)
        {
            propertyBlock = block;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        internal Renderer _instanceOf;

        private Material()
        {
        }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            foreach (var kv in source._colors) _colors[kv.Key] = kv.Value;
        }

        public Color GetColor(string name)
        {
            return _colors.TryGetValue(name, out var c) ? c : Color.black;
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Clear()
        {
            _values.Clear();
        }

        public void SetColor(string name, Color value)
        {
            _values[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            _values[name] = value;
        }

        public Color GetColor(string name)
        {
            return _values.TryGetValue(name, out var v) && v is Color c ? c : Color.black;
        }

        public Texture GetTexture(string name)
        {
            return _values.TryGetValue(name, out var v) ? v as Texture : null;
        }
    }

    public class Mesh : Object
    {
        private List<Color32> _colors = new List<Color32>();

        public Vector3[] vertices { get; set; } = new Vector3[0];

        public int vertexCount
        {
            get { return vertices.Length; }
        }

        /// <summary>
        /// Unity's mesh colors getter hands back a copy, but this one returns the live list, so
        /// edits to it change the mesh directly.
        /// </summary>
        public List<Color32> colors
        {
            get { return _colors; }
        }

        public void SetColors(List<Color32> colors)
        {
            _colors = new List<Color32>(colors);
        }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
    }

    public class ParticleSystem : Component
    {
        internal MinMaxCurve _startLifetime = 5f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        // A view on the system: setting a value writes through to it.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return _system._startLifetime; }
                set { _system._startLifetime = value; }
            }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public string lastTrigger { get; private set; }

        /// <summary>
        /// Only the name is kept as lastTrigger; no state machine runs or changes state, unlike
        /// Unity's Animator.
        /// </summary>
        public void SetTrigger(string name)
        {
            lastTrigger = name;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop is called, whereas in Unity it turns false by itself
        /// when the clip finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void PlayOneShot(AudioClip shot)
        {
            lastOneShot = shot;
        }

        public void Stop()
        {
            isPlaying = false;
        }

    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    // Evaluates linearly between keys.
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        /// <summary>
        /// Keyframe here has no tangents, so curves that Unity would shape from key tangents come
        /// out as straight segments between keys.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, span > 0 ? (time - keys[i - 1].time) / span : 1f);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}
