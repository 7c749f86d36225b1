/*
 * Mesh effect that tints every vertex with a vertical gradient. The colour is interpolated from
 * bottomColor at the lowest vertex y to topColor at the highest. The bounds come from one pass
 * over the vertices, and a second pass assigns the colours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class UIGradient : BaseMeshEffect
{
    [SerializeField] public Color32 topColor   = Color.white;
    [SerializeField] public Color32 bottomColor = Color.black;

    /// <summary>
    /// The VertexHelper overload leaves the mesh untouched; only the Mesh overload writes colours.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {
    }

    public override void ModifyMesh(Mesh mesh)
    {
        if (!IsActive())
        {
            return;
        }

        Vector3[] currentVertices = mesh.vertices;
        int       vertexCount     = mesh.vertexCount;
        if (vertexCount > 0)
        {
            float bottomY = currentVertices[0].y;
            float topY    = currentVertices[0].y;
            // A single else-if is enough because both bounds start at the first vertex.
            for (int i = 1; i < vertexCount; i++)
            {
                float y = currentVertices[i].y;
                if (y > topY)
                {
                    topY = y;
                }
                else if (y < bottomY)
                {
                    bottomY = y;
                }
            }

            List<Color32> colors = new List<Color32>();
            float         height = topY - bottomY;
            for (int i = 0; i < vertexCount; i++)
            {
                // The interpolation factor is (y - bottom) / height. For example, with bottom 0
                // and top 100, a vertex at y 25 gets 0.25.
                colors.Add(Color32.Lerp(bottomColor, topColor, (currentVertices[i].y - bottomY) / height));
            }

            mesh.SetColors(colors);
        }
    }
}
