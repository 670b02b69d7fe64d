/*
 * Builds a quest object's goal bubble through chained calls: CreateAndShow loads the prefab and
 * fades it in, AddItems adds one price row per wanted resource, and AddTarget sets the reward
 * icon. m_items and m_itemViews grow together in AddItem, so the price and the row at the same
 * index always belong together, and Refresh relies on that. IsCurrencyExist checks m_items to
 * decide whether a reward of that currency belongs to this bubble.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The goal bubble over a quest object: one "have/need" row per wanted resource and the icon of
/// what the object will give. Rewards flying back from a level land on it (it is their
/// IResourceEndPosition) for the resources it lists.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(RectTransform))]
public class BubbleTargetsFull : MonoBehaviour, IResourceEndPosition
{
    private const string PREFAB_PATH = "Map/UI/BubbleTargetsFull";
    private const string PRICE_PREFAB_PATH = "Map/UI/DialogRebuildPrice";
    private const float FADE_TIME = 0.2f;

    [SerializeField] private Transform m_itemsPanel;
    [SerializeField] private Transform m_targetPanel;

    private readonly List<Price> m_items = new List<Price>();
    private readonly List<DialogRebuildPrice> m_itemViews = new List<DialogRebuildPrice>();
    private Price m_target;
    private Transform m_resourceFlyTarget;

    public Transform ResourceFlyTarget
    {
        get { return m_resourceFlyTarget; }
        set { m_resourceFlyTarget = value; }
    }

    public List<Price> Items
    {
        get { return m_items; }
    }

    public Price Target
    {
        get { return m_target; }
    }

    public static BubbleTargetsFull CreateAndShow()
    {
        GameObject prefab = ResourcesManager.Instance.Load<GameObject>(PREFAB_PATH);
        GameObject go = Instantiate(prefab);
        // The component may sit below the prefab's root, so it is searched for in children as well
        // as on the root.
        BubbleTargetsFull bubble = go.GetComponentInChildren<BubbleTargetsFull>();

        CanvasGroup canvasGroup = bubble.GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            // Alpha starts at 0 and is tweened to 1 over FADE_TIME (0.2 s); a prefab without a
            // CanvasGroup appears at once.
            canvasGroup.alpha = 0f;
            DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1f, FADE_TIME);
        }

        return bubble;
    }

    public BubbleTargetsFull AddItems(List<Price> items)
    {
        // A null list adds no rows; both AddItems and AddTarget return the bubble so calls can be
        // chained after CreateAndShow.
        if (items != null)
        {
            foreach (Price item in items)
            {
                AddItem(item);
            }
        }
        return this;
    }

    public BubbleTargetsFull AddTarget(Price target)
    {
        m_target = target;
        // An Unknown currency is still stored as Target but gets no icon, as does a bubble whose
        // target panel is unset.
        if (target.Currency != CurrencyType.Unknown && m_targetPanel != null)
        {
            EmptyImage.FastInstantiate(target.Currency, m_targetPanel.gameObject);
        }
        return this;
    }

    /// <summary>
    /// Re-reads the player's amounts of every listed resource.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < m_itemViews.Count; i++)
        {
            if (m_itemViews[i] != null)
            {
                m_itemViews[i].Init(m_items[i], true);
            }
        }
    }

    public Transform GetResourceEndGameObject()
    {
        // Without an explicit fly target, rewards aim at the bubble's own transform.
        return m_resourceFlyTarget != null ? m_resourceFlyTarget : transform;
    }

    public bool IsCurrencyExist(CurrencyType type)
    {
        return m_items.Any(e => e.Currency == type);
    }

    private void AddItem(Price item)
    {
        m_items.Add(item);

        GameObject prefab = ResourcesManager.Instance.Load<GameObject>(PRICE_PREFAB_PATH);
        GameObject row = Instantiate(prefab);
        // worldPositionStays is false so the row keeps its prefab layout inside the panel; without
        // a panel it goes under the bubble itself.
        row.transform.SetParent(m_itemsPanel != null ? m_itemsPanel : transform, false);

        DialogRebuildPrice view = row.GetComponent<DialogRebuildPrice>();
        view.Init(item, true);
        m_itemViews.Add(view);
    }
}
