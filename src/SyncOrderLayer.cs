/*
 * Keeps all Renderers found under this object in Awake on one sorting layer and order. Awake
 * copies the first renderer's values without applying them. Setting Order or Layer to a new value
 * then pushes both values to every cached renderer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class SyncOrderLayer : MonoBehaviour
{
    private int m_order;
    public int Order
    {
        get
        {
            return m_order;
        }

        set
        {
            // Equal values skip the update, so assigning the current value never reapplies it to
            // the renderers.
            if (m_order != value)
            {
                m_order = value;
                UpdateOrder();
            }
        }
    }

    private string m_layer;

    public string Layer
    {
        get
        {
            return m_layer;
        }

        set
        {
            if (m_layer != value)
            {
                m_layer = value;
                UpdateOrder();
            }
        }
    }

    /// <summary>
    /// Filled once in Awake, so renderers added later are not updated.
    /// </summary>
    private List<Renderer> m_renderers = new List<Renderer>();
    
    void Awake()
    {
        var rendererList = GetComponentsInChildren<Renderer>().ToList();
        m_order = rendererList.Count > 0 ? rendererList[0].sortingOrder : 0;
        m_layer = rendererList.Count > 0 ? rendererList[0].sortingLayerName : m_layer;
        m_renderers.AddRange(rendererList);
    }

    [ContextMenu("UpdateOrder")]
    void UpdateOrder()
    {
        SetOrder();
    }
    
    void SetOrder()
    {
        foreach (var r in m_renderers)
        {
            r.sortingOrder = m_order;
            r.sortingLayerName = m_layer;
        }
    }
}
