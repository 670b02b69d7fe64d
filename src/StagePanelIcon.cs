/*
 * Sets a stage icon to one of three looks. The enum value indexes parallel arrays of texture paths
 * and rects, which supply the icon's size and position. Sheriff also mirrors the icon and shows
 * the fuze object.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagePanelIcon:MonoBehaviour
{
    public enum IconType
    {
        Normal,
        Sheriff,
        Quest,
    }
    
    [SerializeField]
    private Image m_icon;
    [SerializeField]
    private GameObject m_fuze;
    [SerializeField]
    private ImageLoader m_loader;
    [SerializeField]
    private string[] m_pathes;
    [SerializeField]
    private Rect[] m_sizes;

    public void SetType(IconType type)
    {
        // Normal is 0, Sheriff 1 and Quest 2. m_pathes and m_sizes need an entry for each, in that
        // order.
        int index = (int) type;
        Rect size = m_sizes[index];
        RectTransform rect = m_icon.rectTransform;
        
        m_loader.TexturePath = m_pathes[index];
        m_icon.SetNativeSize();
        
        m_fuze.SetActive(type == IconType.Sheriff);
        // The width and height from m_sizes replace the native size set above, and its x and y
        // become the local position.
        rect.sizeDelta = new Vector2(size.width, size.height);
        rect.localPosition = new Vector2(size.x , size.y);
        // A -1 x scale mirrors only the Sheriff icon horizontally.
        rect.localScale = new Vector3(type == IconType.Sheriff ? -1 : 1, 1, 1);
    }

}
