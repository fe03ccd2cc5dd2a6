/*
 * Replaces a Simple Image's quad with the sprite's own mesh so only the sprite's polygon is drawn.
 * ModifyMesh reads the quad's corners and maps each sprite vertex from the sprite bounds into that
 * rectangle. It copies the UVs and triangle indices, then swaps the vertex stream.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/PolygonImage", 16), RequireComponent(typeof(Image))]
    public class PolygonImage : BaseMeshEffect
    {
        protected PolygonImage()
        {
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            Image sourceImage = GetComponent<Image>();
            if (sourceImage.type != Image.Type.Simple)
                return;

            Sprite sprite = sourceImage.overrideSprite;
            // Six indices means two triangles, a plain rectangle, so the default quad already
            // matches.
            if (sprite == null || sprite.triangles.Length == 6)
                return;

            if (vh.currentVertCount != 4)
                return;

            UIVertex vert = new UIVertex();

            // In the quad Image builds for Simple type, vertex 0 is bottom-left and vertex 2 is
            // top-right.
            vh.PopulateUIVertex(ref vert, 0);
            Vector2 min_BL = vert.position;

            vh.PopulateUIVertex(ref vert, 2);
            Vector2 max_TR = vert.position;


            int vertCount = sprite.vertices.Length;
            List<UIVertex> listUIVertex = new List<UIVertex>(vertCount);

            Vector2 pivot = sprite.bounds.center;
            // Reciprocals of the bounds size, used to normalise vertex offsets.
            Vector2 bound = new Vector2(1 / sprite.bounds.size.x, 1 / sprite.bounds.size.y);

            for (int i = 0; i < vertCount; i++)
            {
                vert = new UIVertex();

                // With bounds center (0,0) and size (2,4), vertex (1,-2) gives u=1*0.5+0.5=1 and
                // v=-2*0.25+0.5=0, landing on the rect's bottom-right corner.
                float u = (sprite.vertices[i].x - pivot.x) * bound.x + 0.5f;
                float v = (sprite.vertices[i].y - pivot.y) * bound.y + 0.5f;

                vert.position = new Vector2(
                    x: Mathf.Lerp(min_BL.x, max_TR.x, u),
                    y: Mathf.Lerp(min_BL.y, max_TR.y, v)
                );

                // The Image's tint is copied to every vertex.
                vert.color = sourceImage.color;
                vert.uv0 = sprite.uv[i];

                listUIVertex.Add(vert);
            }

            int indicesCount = sprite.triangles.Length;
            List<int> listTriangles = new List<int>(indicesCount);
            for(int i = 0; i < indicesCount; i++)
            {
                listTriangles.Add(sprite.triangles[i]);
            }

            // Clearing first leaves only the sprite mesh; the triangle indices point into
            // listUIVertex in sprite vertex order.
            vh.Clear();
            vh.AddUIVertexStream(listUIVertex, listTriangles);
        }
    }
}
