/*
 * Mesh effect that writes a two-color gradient into vertex colors, along y or x as GradientType
 * selects. It finds the extent on the chosen axis, turns each vertex position into a 0-to-1
 * fraction, shifts it by Offset and lerps between the colors. Vertical runs from EndColor at the
 * bottom to StartColor at the top; horizontal runs from StartColor at the left to EndColor at the
 * right.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient3")]
public class Gradient3 : BaseMeshEffect
{
    [SerializeField]
    private Color32 StartColor = Color.white;
    [SerializeField]
    private Color32 EndColor = Color.black;
    /// <summary>
    /// Offset is subtracted from each vertex's fraction, so positive values shift the result toward
    /// the Lerp's first color (EndColor when vertical, StartColor when horizontal).
    /// </summary>
    [SerializeField,Range(-1.5f,1.5f)]
    public float Offset;
    [SerializeField]
    public Type GradientType;

    public override void ModifyMesh(Mesh mesh)
    {
        if (!IsActive())
        {
            return;
        }

        Vector3[] v = mesh.vertices;
        int count = v.Length;
        if (count == 0)
        {
            return;
        }

        switch (GradientType)
        {
            case Type.Vertical:
               {
                   float bottomY = v[0].y;
                   float topY = v[0].y;
                   float y = 0;

                   for (int i = count - 1; i >= 1; --i)
                   {
                       y = v[i].y;
                       if (y > topY)
                       {
                           topY = y;
                       }
                       else if (y < bottomY)
                       {
                           bottomY = y;
                       }
                   }
                   
                   float pendingRange = (topY - bottomY);
                   // The reciprocal is computed once so the color loop multiplies instead of
                   // divides.
                   pendingRange = 1 / pendingRange;

                   Color[] colors = new Color[count];
                   for (int i = count - 1; i >= 0; i--)
                   {
                       // Bottom 0, top 200 and y 100 give 0.5; with Offset 0.25 it becomes 0.25.
                       // Color32.Lerp clamps, so results past 0 or 1 stay at the end colors.
                       colors[i] = Color32.Lerp(EndColor, StartColor, (v[i].y - bottomY) * pendingRange - Offset); ;
                   }
                   mesh.colors = colors;

               } break;
            case Type.Horizontal:
               {
                   float leftX = v[0].x;
                   float rightX = v[0].x;
                   float X = 0;

                   for (int i = count - 1; i >= 1; --i)
                   {
                       X = v[i].x;
                       if (X > rightX)
                       {
                           rightX = X;
                       }
                       else if (X < leftX)
                       {
                           leftX = X;
                       }
                   }

                   float pendingRange = (rightX - leftX);
                   pendingRange = 1 / pendingRange;

                   Color[] colors = new Color[count];
                   for (int i = count - 1; i >= 0; i--)
                   {
                       colors[i] = Color32.Lerp(StartColor, EndColor, (v[i].x - leftX) * pendingRange - Offset);
                   }
                   mesh.colors = colors;
               } break;
            // Any other value leaves the mesh colors unchanged.
            default:
                break;
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
    }

    public enum Type
    {
        Vertical = 0,
        Horizontal = 1,
    }
}
