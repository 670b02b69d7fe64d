/*
 * Mesh effect that writes a vertical gradient from bottomColor to topColor into the mesh's vertex
 * colors through the Mesh overload of ModifyMesh.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient2")]
public class Gradient2 : BaseMeshEffect
{
    [SerializeField] private Color32 topColor = Color.white;
    [SerializeField] private Color32 bottomColor = Color.black;

    public override void ModifyMesh(Mesh mesh)
    {
        Vector3[] v = mesh.vertices;

        if (!IsActive() || v.Length == 0)
        {
            return;
        }

        int count = v.Length;
        float bottomY = v[0].y;
        float topY = v[0].y;

        for(int i = 1; i < count; ++ i)
        {
            float y = v[i].y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        float h = topY - bottomY;

        Color[] colors = new Color[count];
        for(int i = 0; i < count; i++)
        {
            // With y running from -50 to 50, a vertex at 0 gets t of 0.5, halfway between the two
            // colors.
            colors[i] = Color32.Lerp(bottomColor, topColor, (v[i].y - bottomY) / h);
        }
        mesh.colors = colors;
    }

    /// <summary>
    /// The VertexHelper overload is empty, so all changes come from the Mesh overload.
    /// </summary>
    public override void ModifyMesh(VertexHelper vh)
    {
    }
}
