/*
 * Applies the sprite named by the inherited texture path to a UI Image instead of a
 * SpriteRenderer, assigning it only when the sprite changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageLoader : SpriteLoader
{
    [SerializeField]
    private bool m_disableInEditor;
    /// <summary>
    /// SpriteLoader.Start skips the initial Refresh when the path is empty.
    /// </summary>
    protected override void Start()
    {
        base.Start();
    }
    public override void Refresh()
    {
        Image image = GetComponent<Image>();
        if (image && LoadSprite(m_texturePath))
        {
            if (image.sprite != m_sprite)
            {
                image.sprite = m_sprite;
            }
        }
    }
}
