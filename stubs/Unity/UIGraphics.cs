// Stand-in for Unity's UI: graphics (Graphic, Text, Image, RawImage), mesh effects; they hold values and draw nothing.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? GetComponent<RectTransform>(); }
        }

        public Rect GetPixelAdjustedRect()
        {
            var rt = rectTransform;
            return rt != null ? rt.rect : new Rect();
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            // Only clears the vertices here, while Unity's Graphic adds a quad covering its rect.
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        // No font here: an estimate of 7 units (half a 14-point font) per character.
        public virtual float preferredWidth
        {
            get { return _text.Length * 7f; }
        }
    }

    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite;

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        // Blank sprites have no size, so the rect keeps its size.
        public void SetNativeSize()
        {
        }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public sealed class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();

        public void Clear()
        {
            _vertices.Clear();
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            _vertices.AddRange(verts);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public virtual void ModifyMesh(Mesh mesh)
        {
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);

        /// <summary>
        /// Adds nothing in this stub, while Unity's Shadow adds an offset copy of the vertices in
        /// effectColor.
        /// </summary>
        public override void ModifyMesh(VertexHelper vh)
        {
        }
    }

    public class Outline : Shadow
    {
    }
}
