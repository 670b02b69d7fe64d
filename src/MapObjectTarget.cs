/*
 * Shows a resource-target bubble above a map object while its FsmObject is in one of the affected
 * states, and removes the bubble otherwise. UpdateState first initializes the prices and target
 * from the tagged PriceContainer once, then creates, refreshes or destroys the bubble. Creation
 * can be held back by the m_hideBeforeLevel check against the last unlocked level and, optionally,
 * until a listed currency has a non-zero balance. While a map dialog owned by this object or its
 * FsmObject's object is visible, the bubble fades out.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CodeStage.AntiCheat.ObscuredTypes;

using Config;

using DG.Tweening;

using UnityEngine;

using Logger = Sellevo.Core.Logger;

[Serializable]
public class MapObjectTarget : MonoBehaviour
{
    [SerializeField]
    private List<FsmState> m_affectedStates = null;

    [SerializeField]
    private string m_priceContainerTag = null;

    [SerializeField] private Transform m_showPoint = null;

    [SerializeField] private bool m_hideIfNoResourcesCollected = false;

    [SerializeField, Header("Hint: required field!")] private string m_hideBeforeLevel = null;
    [SerializeField] private Transform m_customResourceFlyPoint = null;

    private FsmObject m_fsmObject = null;
    private PriceContainer m_priceContainer = null;

    private List<Price> m_prices;
    /// <summary>
    /// Target amount shown by the bubble; it is a default Price when no container matches.
    /// </summary>
    private Price m_target;
    private BubbleTargetsFull m_bubble = null;

    private bool m_isInitialized = false;

    [SerializeField] private TextAlignment m_alignment = TextAlignment.Center;

    public List<FsmState> AffectedStates
    {
        get { return m_affectedStates; }
    }

    public string PriceContainerTag
    {
        get { return m_priceContainerTag; }
    }

    void Start()
    {
        EventDispatcher.Instance.AddListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);
    }

    void OnToggleMapDialogEvent(ToggleMapDialogEvent e)
    {
        // m_fsmObject is assigned only in Init, so before the first UpdateState only dialogs owned
        // by this GameObject itself are matched.
        if (gameObject == e.Owner || (m_fsmObject != null && m_fsmObject.gameObject == e.Owner))
        {
            if (m_bubble != null)
            {
                var canvasGroup = m_bubble.GetComponent<CanvasGroup>();

                // Tweens the bubble's CanvasGroup alpha to 0 over 0.2 s while the dialog is
                // visible and back to 1 when it is hidden. The bubble prefab therefore needs a
                // CanvasGroup.
                DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, e.IsDialogVisible ? 0 : 1, 0.2f);
            }
        }
    }

    /// <summary>
    /// m_isInitialized makes the component lookup and any error log happen only once, however often
    /// UpdateState runs. A missing container leaves an empty price list and a default target.
    /// </summary>
    void Init()
    {
        if (!m_isInitialized)
        {
            m_isInitialized = true;
            m_fsmObject = GetComponent<FsmObject>();

            var priceContainer = GetComponents<PriceContainer>().SingleOrDefault(e => e.Tag == m_priceContainerTag);
            if (priceContainer == null)
            {
                Logger.LogError("MapObjectTarget: Can't find PriceContainer with m_tag: " + m_priceContainerTag);
            }

            m_prices = priceContainer != null ? priceContainer.Prices : new List<Price>();
            m_target = priceContainer != null ? priceContainer.Target : new Price();
        }
    }

    public void UpdateState()
    {
        Init();

        // A null or empty m_affectedStates always takes the else branch, which removes any
        // existing bubble.
        if (m_affectedStates != null && m_affectedStates.Any(e => e == m_fsmObject.CurrentState))
        {
            if (m_bubble == null)
            {
                // No bubble is created when m_hideBeforeLevel is empty, or when
                // LevelUtils.CompareLevelsPositions returns true for it against the last unlocked
                // level with LevelComparsionResult.After. Because the field is left null, each
                // later call repeats this check.
                if (string.IsNullOrEmpty(m_hideBeforeLevel) ||
                    LevelUtils.CompareLevelsPositions(m_hideBeforeLevel,
                        LevelsController.Instance.GetLastUnlockedLevelId(),
                        LevelComparsionResult.After))
                {
                    return;
                }

                if (m_hideIfNoResourcesCollected)
                {
                    // summCount keeps the largest single balance, not a total; only whether it is
                    // zero matters. Balances 0 and 5 give 5, so the bubble is created, while all
                    // zeros return early.
                    ObscuredInt summCount = 0;

                    foreach (Price p in m_prices)
                    {
                        summCount = Math.Max(summCount,
                            UserManager.Instance.GetValue(p.Currency.ToString(), (ObscuredInt)0));
                    }

                    if (summCount == 0)
                    {
                        return;
                    }
                }

                m_bubble = BubbleTargetsFull.CreateAndShow()
                    .AddItems(m_prices)
                    .AddTarget(m_target);

                // The bubble is first parented to the show point in local space, then moved under
                // the buildings panel, and finally given the show point's world position, so it
                // sits on that point inside the panel.
                m_bubble.transform.SetParent(m_showPoint, false);
                m_bubble.transform.SetParent(MapController.Instance.BuildingsPanelContainer);

                m_bubble.transform.position = m_showPoint.transform.position;
                m_bubble.gameObject.name = "MapObjectTarget" + RandomUtils.IntRange(1, 1000000);
                m_bubble.ResourceFlyTarget = m_customResourceFlyPoint;

                // Left sets pivot x to 1 so the bubble extends left of the show point, Right sets
                // it to 0 so it extends right, and Center keeps the prefab's pivot.
                switch (m_alignment)
                {
                    case TextAlignment.Left:
                        var rt = m_bubble.GetComponent<RectTransform>();
                        rt.pivot = new Vector2(1, rt.pivot.y);
                        break;
                    case TextAlignment.Center:
                        break;
                    case TextAlignment.Right:
                        rt = m_bubble.GetComponent<RectTransform>();
                        rt.pivot = new Vector2(0, rt.pivot.y);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                m_bubble.Refresh();
            }
        }
        else
        {
            // Unity's bool check on the object is false for a bubble already destroyed elsewhere.
            // The field is cleared either way, so the next affected state recreates the bubble.
            if (m_bubble)
            {
                Destroy(m_bubble.gameObject);
            }

            m_bubble = null;
        }
    }
}
