/*
 * Applies the dark or light theme once on Start. It picks an image path and a text color from the
 * current scene mode. Index 0 of key and _colors serves DARK, and index 1 serves every other mode.
 * The image and the text are each skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Scripts.UI
{
    public class UIThemeLoader : MonoBehaviour
    {

        public string[] key;
        public Image _image;
        public Text _text;
        public Color[] _colors;
        public bool _needResize;

        private void Start()
        {
            if (_image != null)
            {
                if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
                    Core.Resource.AssetRef.SetImage(_image, key[0]);
                }
                else
                {
                    Core.Resource.AssetRef.SetImage(_image, key[1]);
                }

                // Resizing runs after the sprite is set, so the image takes the new sprite's
                // native pixel size.
                if (_needResize)
                {
                    _image.SetNativeSize();
                }
            }

            if (_text != null)
            {
                if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
                {
                    // Only RGB is copied and the new Color has alpha 1, so any alpha set in
                    // _colors is ignored.
                    _text.color = new Color(_colors[0].r, _colors[0].g, _colors[0].b);
                }
                else
                {
                    _text.color = new Color(_colors[1].r, _colors[1].g, _colors[1].b);
                }
            }



        }

        private void OnDestroy()
        {

        }
    }
}
