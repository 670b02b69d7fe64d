/*
 * UI mesh effect that recolors vertices from bottomColor at the lowest point to topColor at the
 * highest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    public Color32 topColor = Color.white;
	public Color32 bottomColor = Color.black;

	public override void ModifyMesh(VertexHelper helper)
    {
        if (!IsActive() || helper.currentVertCount == 0)
        {
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex>();
        // The stream lists triangle vertices and repeats shared corners, which does not change the
        // min and max y.
        helper.GetUIVertexStream(vertexList);

        var topY = vertexList[0].position.y;
        var bottomY = vertexList[0].position.y;

        for (int i = 1; i < vertexList.Count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        var height = topY - bottomY;

        UIVertex vertex = new UIVertex();
        for (int i = 0; i < helper.currentVertCount; i++)
        {
            helper.PopulateUIVertex(ref vertex, i);
            // t is the height fraction: with bottom 0 and top 100, a vertex at 25 gets 0.25, a
            // quarter of the way toward topColor.
            vertex.color = Color32.Lerp(bottomColor, topColor, (vertex.position.y - bottomY) / height);
            helper.SetUIVertex(vertex, i);
        }
    }
}
