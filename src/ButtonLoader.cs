/*
 * Applies sprites looked up by id to the Image on the same GameObject and, when the Button uses
 * sprite-swap transitions, to its highlighted, pressed and disabled states. Refresh reads the four
 * ids, which are set in the inspector or through the properties. Setting a property does not
 * refresh on its own, so callers must call Refresh afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonLoader : BaseLoader
{
    [SerializeField]
    private string m_sourceImage;
    [SerializeField]
    private string m_highlitedSprite;
    [SerializeField]
    private string m_pressedSprite;
    [SerializeField]
    private string m_disabledSprite;
    public string SourceImage
    {
        get
        {
            return m_sourceImage;
        }
        set
        {
            m_sourceImage = value;
        }
    }
    public string HighlitedSprite
    {
        get
        {
            return m_highlitedSprite;
        }
        set
        {
            m_highlitedSprite = value;
        }
    }
    public string PressedSprite
    {
        get
        {
            return m_pressedSprite;
        }
        set
        {
            m_pressedSprite = value;
        }
    }
    public string DisabledSprite
    {
        get
        {
            return m_disabledSprite;
        }
        set
        {
            m_disabledSprite = value;
        }
    }
    public override void Refresh()
    {
        // Outside play mode nothing is loaded or assigned.
        if (!Application.isPlaying)
        {
            return;
        }
        Image image = GetComponent<Image>();
        Button button = GetComponent<Button>();
        // The Image keeps its current sprite when the id is empty or not found, and it is written
        // only when the sprite differs.
        if (image && LoadSprite(m_sourceImage))
        {
            if (image.sprite != m_sprite)
            {
                image.sprite = m_sprite;
            }
        }
        if (button && button.transition == Selectable.Transition.SpriteSwap)
        {
            // Starts from an empty SpriteState, so any state whose id is empty or unresolved ends
            // up with no sprite, replacing whatever the Button had before.
            SpriteState sprites = new SpriteState();
            // LoadSprite reuses the shared m_sprite field, so each state's sprite is copied out
            // right after its own successful load.
            if (!string.IsNullOrEmpty(m_highlitedSprite) &&
                LoadSprite(m_highlitedSprite))
            {
                sprites.highlightedSprite = m_sprite;
            }
            if (!string.IsNullOrEmpty(m_disabledSprite) &&
                LoadSprite(m_disabledSprite))
            {
                sprites.disabledSprite = m_sprite;
            }
            if (!string.IsNullOrEmpty(m_pressedSprite) && LoadSprite(m_pressedSprite))
            {
                sprites.pressedSprite = m_sprite;
            }
            button.spriteState = sprites;
        }
    }
}
