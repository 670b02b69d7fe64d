/*
 * A UI Graphic that accepts every raycast while its GameObject is active, whatever the screen
 * point or camera, so it can serve as a hit area for UI events. It reports the built-in white
 * texture, overrides the Mesh-based OnPopulateMesh to build one quad of two triangles, and also
 * runs in edit mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

[ExecuteInEditMode]
public class Touchable : Graphic
{
    /// <summary>
    /// Only activeSelf is checked; the point and camera are ignored, so the whole screen counts as
    /// a hit.
    /// </summary>
    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        return gameObject.activeSelf;
    }

    public override Texture mainTexture
    {
        get
        {
            return s_WhiteTexture;
        }
    }

    [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
    protected override void OnPopulateMesh(Mesh m)
    {
        Vector2 min = new Vector2(0, 0);
        Vector2 max = new Vector2(0, 0);

        // Corners are placed relative to the pivot and then scaled by the rect size.
        min.x -= rectTransform.pivot.x;
        min.y -= rectTransform.pivot.y;
        max.x -= rectTransform.pivot.x;
        max.y -= rectTransform.pivot.y;

        min.x *= rectTransform.rect.width;
        min.y *= rectTransform.rect.height;
        max.x *= rectTransform.rect.width;
        max.y *= rectTransform.rect.height;

        var uvs = Vector4.zero;
        // The VertexHelper is disposed after FillMesh has copied its vertices and triangles into
        // the mesh.
        using (var vbo = new VertexHelper())
        {
            vbo.AddVert(new Vector3(min.x, min.y), color, new Vector2(uvs.x, uvs.y));
            vbo.AddVert(new Vector3(min.x, max.y), color, new Vector2(uvs.x, uvs.w));
            vbo.AddVert(new Vector3(max.x, max.y), color, new Vector2(uvs.z, uvs.w));
            vbo.AddVert(new Vector3(max.x, min.y), color, new Vector2(uvs.z, uvs.y));
            vbo.AddTriangle(0, 1, 2);
            vbo.AddTriangle(2, 3, 0);
            vbo.FillMesh(m);
        }
    }
}
