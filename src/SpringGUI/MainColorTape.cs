/*
 * Draws a colour strip. The top band, 90% of the rect's height, uses the colour at full opacity.
 * Below it sits a bar 10% of the height, with a white part whose length is alpha times the width
 * and a black part filling the rest. An outline is added when Outline is set.
 */
using UnityEngine;

namespace SpringGUI
{
    public class MainColorTape : ColoredTape
    {
        [SerializeField]
        private Color _Color = Color.white;
        /// <summary>
        /// Calls OnEnable after each assignment so that the new colour reaches the drawn strip.
        /// </summary>
        public Color Color { get { return _Color; } set { _Color = value; OnEnable(); } }

        protected override void OnPopulateMesh(UnityEngine.UI.VertexHelper vh)
        {
            vh.Clear();
            RectSize = GetPixelAdjustedRect().size;
            float height = RectSize.y;
            float width = RectSize.x;
            float alphaHeight = height * 0.1f;
            float lowerHalfAlpha = alphaHeight / 2.0f;

            Vector2 v11 = new Vector2(-width / 2, lowerHalfAlpha);
            Vector2 v12 = v11 + new Vector2(width, 0);
            Vector2 v21 = v11 - new Vector2(0, height / 2);
            Vector2 v22 = v21 + new Vector2(width, 0);
            // Splits the bottom bar at alpha: with a width of 100 and an alpha of 0.25, v23.x is
            // 50 - 75 = -25, so white covers the 25 units from -50 to -25.
            Vector2 v23 = v22 - new Vector2((1 - Color.a) * width, 0);

            vh.AddUIVertexQuad(GetQuad(v11, v12, new Color(Color.r, Color.g, Color.b, 1), height - alphaHeight));
            vh.AddUIVertexQuad(GetQuad(v21, v23, Color.white, alphaHeight));
            vh.AddUIVertexQuad(GetQuad(v23, v22, Color.black, alphaHeight));

            if (Outline)
            {
                DrawOutline(vh);
            }
        }
    }
}
