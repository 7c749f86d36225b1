// Stand-in for the SpringGUI ColoredTape: a MaskableGraphic that builds colour bands as quads (MainColorTape extends it).
using UnityEngine;
using UnityEngine.UI;

namespace SpringGUI
{
    public class ColoredTape : MaskableGraphic
    {
        public bool Outline;

        protected Vector2 RectSize;

        // A band from start to end, height thick and centred on the line between them.
        protected UIVertex[] GetQuad(Vector2 start, Vector2 end, Color color, float height)
        {
            float h = height / 2f;
            return new[]
            {
                Vertex(start.x, start.y - h, color),
                Vertex(start.x, start.y + h, color),
                Vertex(end.x, end.y + h, color),
                Vertex(end.x, end.y - h, color)
            };
        }

        // A one-unit black frame round the rect.
        protected void DrawOutline(VertexHelper vh)
        {
            float w = RectSize.x / 2f, h = RectSize.y / 2f;
            vh.AddUIVertexQuad(GetQuad(new Vector2(-w, h), new Vector2(w, h), Color.black, 1f));
            vh.AddUIVertexQuad(GetQuad(new Vector2(-w, -h), new Vector2(w, -h), Color.black, 1f));
            vh.AddUIVertexQuad(GetQuad(new Vector2(-w, 0f), new Vector2(-w + 1f, 0f), Color.black, RectSize.y));
            vh.AddUIVertexQuad(GetQuad(new Vector2(w - 1f, 0f), new Vector2(w, 0f), Color.black, RectSize.y));
        }

        private static UIVertex Vertex(float x, float y, Color color)
        {
            return new UIVertex { position = new Vector3(x, y, 0f), color = color };
        }
    }
}
