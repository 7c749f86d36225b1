using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Core.Resource
{
    public static class AssetRef
    {
        /// <summary>
        /// Shows the sprite at a Resources path; also callable as image.SetImage(path).
        /// </summary>
        public static void SetImage(this Image image, string path)
        {
            image.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;
        }
    }
}
