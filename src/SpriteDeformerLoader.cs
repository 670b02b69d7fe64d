/*
 * Puts the sprite named by the inherited texture path into a SpriteDeformerAnimation, assigning it
 * only when a different sprite is found.
 */
using Medvedya.SpriteDeformerTools;
using UnityEngine;

public class SpriteDeformerLoader : SpriteLoader
{
    [SerializeField]
    private SpriteDeformerAnimation m_deformer;
    public override void Refresh()
    {
        if (m_deformer && LoadSprite(m_texturePath) && m_deformer.sprite != m_sprite)
        {
            m_deformer.sprite = m_sprite;
        }
    }
}
