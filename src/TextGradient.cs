/*
 * UI mesh effect that recolours each vertex of a graphic by its height, blending from bottomColor
 * at the lowest vertex to topColor at the highest.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]

public class TextGradient : BaseMeshEffect
{
    public Color32 topColor = Color.white;      
    public Color32 bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        // -1 marks an unset bound; the first vertex sets both, and later vertices widen them.
        float bottomY = -1;
        float topY = -1;

        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, i);

            if(bottomY== -1)
            {
                bottomY = uiVertex.position.y;
            }

            if (topY == -1)
            {
                topY = uiVertex.position.y;
            }

            if (uiVertex.position.y > topY)
            {
                topY = uiVertex.position.y;
            }
            else if (uiVertex.position.y < bottomY)
            {
                bottomY = uiVertex.position.y;
            }
        }

        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, i);

            // Example: with bottomY -10 and topY 30, a vertex at y 10 gets 20 / 40 = 0.5, an even
            // mix of the two colours.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / (topY - bottomY));
            vh.SetUIVertex(uiVertex, i);
        }
    }
}
