using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]

public class TextGradient : BaseMeshEffect
{
    public Color32 topColor = Color.white;      
    public Color32 bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        float height = -1;
        float height2 = -1;

        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, i);

            if(height== -1)
            {
                height = uiVertex.position.y;
            }

            if (height2 == -1)
            {
                height2 = uiVertex.position.y;
            }

            if (uiVertex.position.y > height2)
            {
                height2 = uiVertex.position.y;
            }
            else if (uiVertex.position.y < height)
            {
                height = uiVertex.position.y;
            }
        }

        for (int i = 0; i < vh.currentVertCount; i++)
        {
            UIVertex uiVertex = new UIVertex();
            vh.PopulateUIVertex(ref uiVertex, i);

            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - height) / (height2 - height));
            vh.SetUIVertex(uiVertex, i);
        }
    }
}
