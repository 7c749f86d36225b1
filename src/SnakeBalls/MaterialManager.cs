using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// The theme's textures, colours and materials, set in the inspector.
    /// </summary>
    public class MaterialManager : MonoBehaviour
    {
        private static MaterialManager instance = null;

        // [0] dark, [1] light.
        public Texture[] _floorTex;
        // 0..8 by block count / 8 (capped), star 8, magnet 9, bomb 10.
        public Texture[] _blockDarkSideTex;
        public Texture[] _blockLightSideTex;
        // 0..8 by block count / 8 (capped), star 8.
        public Color[] _darkFontColor;
        public Color[] _lightFontColor;
        public Texture _wallDarkTex;
        public Texture _wallLightTex;
        public Material _colorMaterial;
        public Material _snakeBodyMaterial;

        void Awake()
        {
            instance = this;
        }

        public static MaterialManager GetInstance()
        {
            return instance;
        }
    }
}
