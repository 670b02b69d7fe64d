/*
 * Scene-wide access point that resolves sprite ids through a serialized container. Awake keeps the
 * first instance and destroys the GameObject of any later one. OnDestroy clears the static
 * reference only when the registered instance goes away, so Instance is null before any Awake and
 * after teardown.
 */
using UnityEngine;

public class IconManager : MonoBehaviour
{
    private static IconManager _instance;
    [SerializeField]
    private IconSpriteLinkerContainer iconSpriteLinkerContainer;

    public static IconManager Instance
    {
        get
        {
            return _instance;
        }
    }
    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }
    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
    public virtual Sprite GetSpriteById(string id)
    {
        // A missing id is logged as an error and returned as null.
        var result = iconSpriteLinkerContainer.GetResourceByType(id);
        if (result == null)
        {
            Debug.LogError("ICON MANAGER sprite not found: " + id);
        }
        return result;
    }
}
