/*
 * Applies a serialized sorting layer and order to the Renderer on this object in Awake, and again
 * whenever either property is set.
 */
using UnityEngine;

public class RendererOrder : MonoBehaviour
{
    [SerializeField]
    private int sortingOrder;

    private Renderer currentRenderer;

    [SerializeField]
    private string sortingLayerName;

    public string SortingLayerName
    {
        get
        {
            return sortingLayerName;
        }

        set
        {
            sortingLayerName = value;
            UpdateOrder();
        }
    }

    public int SortingOrder
    {
        get
        {
            return sortingOrder;
        }

        set
        {
            sortingOrder = value;
            UpdateOrder();
        }
    }

    /// <summary>
    /// Requires a Renderer on the same object at Awake; without one, the first assignment throws.
    /// </summary>
    void Awake()
    {
        currentRenderer = gameObject.GetComponent<Renderer>();
        currentRenderer.sortingOrder = sortingOrder;
        currentRenderer.sortingLayerName = sortingLayerName;
    }

    [ContextMenu("UpdateOrder")]
    private void UpdateOrder()
    {
        SetOrder(gameObject);
    }

    /// <summary>
    /// Unlike Awake, this looks the Renderer up again and does nothing when there is none.
    /// </summary>
    private void SetOrder(GameObject obj)
    {
        Renderer renderer = obj.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sortingOrder = sortingOrder;
            renderer.sortingLayerName = sortingLayerName;
        }
    }
}
