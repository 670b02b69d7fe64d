/*
 * Gets and sets renderer alpha for sprite and mesh renderers, and sizes an Image to its sprite's
 * texture rect.
 */
using UnityEngine;
using UnityEngine.UI;
 
public static class SpriteExtentions
{
    public static void SetNativeSize(this Image image)
    {
        // A null image or a missing sprite leaves the size unchanged.
        if(image == null || image.sprite == null)
        {
            return;
        }

        Rect r = image.sprite.textureRect;
        // Pixel size divided by the sprite's pixels per unit relative to the canvas reference: 200x100 at 100 over 100 gives 200x100.
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(r.width, r.height) / image.pixelsPerUnit;
    }

    /// <summary>
    /// SpriteRenderer alpha goes through its color, and MeshRenderer alpha through material.color,
    /// which gives that renderer its own material instance on first access. Other renderer types
    /// are ignored.
    /// </summary>
    public static void SetAlpha(this Renderer renderer, float a)
    {
        if(renderer is SpriteRenderer)
        {
            var sprite = (SpriteRenderer)renderer;
            Color c = sprite.color;
            c.a = a;
            sprite.color = c;
        }
        else if(renderer is MeshRenderer)
        {
            var mesh = (MeshRenderer)renderer;
            Color c = mesh.material.color;
            c.a = a;
            mesh.material.color = c;
        }
    }

    public static float GetAlpha(this Renderer renderer)
    {
        if(renderer is SpriteRenderer)
        {
            var sprite = (SpriteRenderer)renderer;
            return sprite.color.a;
        }
        else if (renderer is MeshRenderer)
        {
            var mesh = (MeshRenderer)renderer;
            return mesh.material.color.a;
        }
        // Any other renderer type reports fully opaque.
        return 1f;
    }
}
