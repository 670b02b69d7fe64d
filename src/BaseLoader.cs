/*
 * Base for components that fetch a sprite by id from IconManager and apply it in an overridden
 * Refresh, which runs first on Start.
 */
using UnityEngine;

public class BaseLoader : MonoBehaviour
{
    protected Sprite m_sprite;
    protected virtual void Start()
    {
        Refresh();
    }
    public virtual void Refresh()
    {
    }
    /// <summary>
    /// For a null or empty id, m_sprite is left unchanged; otherwise it is overwritten, null
    /// included, and the result reports whether a sprite was found.
    /// </summary>
    protected bool LoadSprite(string id)
    {
        if (string.IsNullOrEmpty(id)) return false;
        m_sprite = IconManager.Instance.GetSpriteById(id);
        return m_sprite != null;
    }
}
