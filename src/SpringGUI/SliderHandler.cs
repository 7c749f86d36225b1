/*
 * Draws two small black arrows, mirrored across the local origin, that point toward the centre.
 * Each arrow is a four-vertex quad whose points form a triangle: a tip at distance from the origin
 * and a base arrowSize further out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SpringGUI
{
    public class SliderHandler : MaskableGraphic
    {
        public float arrowSize = 5f;

        public float distance = 5f;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Vector3 rBoyPoint = new Vector3(distance, 0f, 0f);
            // With distance 5 and arrowSize 5, the right arrow has its tip at x 5 and its base at
            // x 10, from y -2.5 to 2.5. The middle vertex sits on the base, so the quad draws as a
            // triangle.
            Vector3 rArrowTop = new Vector3(distance + arrowSize, -arrowSize / 2f);
            Vector3 rArrowLeft = new Vector3(distance + arrowSize, 0f, 0f);
            Vector3 rArrowDown = new Vector3(distance + arrowSize, arrowSize / 2f);

            // The colour is fixed to black and does not use the Graphic's color property.
            UIVertex rBoyPointV = GetUIVertex(rBoyPoint, Color.black);
            UIVertex rArrowTopV = GetUIVertex(rArrowTop, Color.black);
            UIVertex rArrowLeftV = GetUIVertex(rArrowLeft, Color.black);
            UIVertex rArrowDownV = GetUIVertex(rArrowDown, Color.black);

            Vector3 lBoyPoint = new Vector3(-rBoyPoint.x, rBoyPoint.y);
            Vector3 lArrowTop = new Vector3(-rArrowTop.x, rArrowTop.y);
            Vector3 lArrowLeft = new Vector3(-rArrowLeft.x, rArrowLeft.y);
            Vector3 lArrowDown = new Vector3(-rArrowDown.x, rArrowDown.y);

            UIVertex lBoyPointV = GetUIVertex(lBoyPoint, Color.black);
            UIVertex lArrowTopV = GetUIVertex(lArrowTop, Color.black);
            UIVertex lArrowLeftV = GetUIVertex(lArrowLeft, Color.black);
            UIVertex lArrowDownV = GetUIVertex(lArrowDown, Color.black);

            vh.AddUIVertexQuad(new[] { rBoyPointV, rArrowTopV, rArrowLeftV, rArrowDownV });
            // The vertex order is reversed relative to the right arrow, because mirroring flips
            // the winding, so both quads keep the same winding.
            vh.AddUIVertexQuad(new[] { lBoyPointV, lArrowDownV, lArrowLeftV, lArrowTopV });
        }

        /// <summary>
        /// Sets only the position, with z 0 from the Vector2, and the colour; every other vertex
        /// field keeps its default value.
        /// </summary>
        public UIVertex GetUIVertex(Vector2 point, Color color0)
        {
            UIVertex tempVertex = new UIVertex()
            {
                position = point,
                color = color0
            };
            return tempVertex;
        }
    }
}
