/*
 * Applies the sprite named by m_texturePath to the SpriteRenderer on the same GameObject, and
 * serves as the base for loaders that target other renderers.
 */
using UnityEngine;

public class SpriteLoader : BaseLoader
{
    [SerializeField]
    protected string m_texturePath;
    public string TexturePath
    {
        get
        {
            return m_texturePath;
        }
        set
        {
            m_texturePath = value;
            // Unlike Start, the setter refreshes at once even for an empty path, in which case
            // nothing is assigned.
            Refresh();
        }
    }
    protected override void Start()
    {
        // With no path, the initial Refresh is skipped entirely.
        if(string.IsNullOrEmpty(m_texturePath)) return;
        base.Start();
    }
    public override void Refresh()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer && LoadSprite(m_texturePath))
        {
            if (spriteRenderer.sprite != m_sprite)
            {
                spriteRenderer.sprite = m_sprite;
            }
        }
    }
}
