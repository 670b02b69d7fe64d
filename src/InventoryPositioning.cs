/*
 * Lays out the inventory slots found among its children in a centered horizontal row and hides
 * slots with no stock. Positions are computed once in Awake. The animated path shows or hides one
 * special slot, passed as itemEpic, by scaling it while the other slots slide to their new places.
 * Touch stays disabled on every slot until the tweens finish, and an
 * EpicInventoryStateChangedEvent then reports the final state.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using Sellevo.Core;

public class UpdateEpicInventoryEvent : GameEvent
{
    public PieceType type;
    /// <summary>
    /// Defaults to true, so the piece is created unless the sender opts out.
    /// </summary>
    public bool CreatePiece = true;
}

public class EpicInventoryStateChangedEvent : GameEvent
{
    public InventoryItem InventoryItem;
    public bool Enabled;
}

public class InventoryPositioning : MonoBehaviour
{
    private List<InventoryItem> m_itemsInventory;
    private float m_widthItem;

    public float DistanceBetweenElements;

    private void Awake()
    {
        m_itemsInventory = GetComponentsInChildren<InventoryItem>().ToList();
        // Reversing the child order sets the left-to-right order of the laid-out row.
        m_itemsInventory.Reverse();

        CalculatePositions();
        EventDispatcher.Instance.AddListener<UpdateEpicInventoryEvent>(OnAddEpicInventoryEvent, ListnerPriority.Normal);
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<UpdateEpicInventoryEvent>(OnAddEpicInventoryEvent, ListnerPriority.Normal);
    }

    private void OnAddEpicInventoryEvent(UpdateEpicInventoryEvent e)
    {
        Logger.LogError("the function not working now");
    }

    private void EnableAllInventory(bool value)
    {
        m_itemsInventory.ForEach(e => e.IsTouchEnabled = value);
    }

    private void CalculatePositions(bool animated = false, InventoryItem itemEpic = null, bool cretePiece = true)
    {
        Logger.LogError("the function not working now");
        List<Transform> items = new List<Transform>();

        // Getting the width from the first inventory item
        
        m_widthItem = (m_itemsInventory[0]).GetComponent<LayoutElement>().preferredWidth;
        
        // Slots without stock are deactivated and left out of the row, except the special slot,
        // which stays in so it can be animated.
        foreach (InventoryItem item in m_itemsInventory)
        {
            if (item.AvailableCount <= 0 && item != itemEpic)
            {
                item.gameObject.SetActive(false);
                continue;
            }

            items.Add(item.transform);
        }
               
        float positionOfItems = 0f;
        // The step between slots is the first slot's preferred width plus the spacing. The width
        // is re-read on each call, so the spacing is added only once.
        m_widthItem += DistanceBetweenElements;
        Dictionary<Transform, Vector3> positions = new Dictionary<Transform, Vector3>();
        foreach (var i in items)
        {
            // A special slot without stock takes no room in the row and does not advance the next
            // position.
            if (itemEpic != null && itemEpic.AvailableCount <= 0 && itemEpic.transform == i)
            {
                positions.Add(i, Vector3.one);
                continue;
            }

            Vector3 positionItem = Vector3.zero;
            positionItem.x += positionOfItems;
            positionOfItems += m_widthItem;
            positions.Add(i, positionItem);
        }

        foreach (var position in positions)
        {
            Vector3 vector = position.Value;
            // Subtracting half the summed steps centers the row. With a width of 100 and spacing
            // of 20, three slots start at 0, 120 and 240, the sum is 360, and they end at -180,
            // -60 and 60.
            vector.x -= positionOfItems / 2;
            // The animated path dereferences itemEpic, so it requires a special slot to be passed.
            if (animated)
            {
                EnableAllInventory(false);

                var epicLayoutShowDuration = 0.7f;
                var epicLayoutHideDuration = 0.75f;

                var inventoryItemTransform = position.Key.transform;
                var hasCountAvailable = itemEpic.AvailableCount > 0;
                if (inventoryItemTransform == itemEpic.transform)
                {
                    // The special slot appears by starting at zero scale in its place and waiting
                    // 1 second. It then optionally creates its piece, activates and toggles on,
                    // and scales up over 0.75 seconds.
                    if (hasCountAvailable)
                    {
                        itemEpic.transform.localScale = Vector3.zero;
                        itemEpic.transform.localPosition = vector;

                        DOTween.Sequence()
                            .AppendInterval(epicLayoutShowDuration)
                            .AppendInterval(0.3f)
                            .AppendCallback(() =>
                            {
                                if (cretePiece)
                                {
                                    itemEpic.CreateNewPiece();
                                }
                                itemEpic.gameObject.SetActive(true);
                                itemEpic.SetToggle(true, false);
                            })
                            .Append(itemEpic.transform.DOScale(Vector3.one, epicLayoutHideDuration))
                            .SetEase(Ease.OutBack)
                            .OnComplete(() =>
                            {
                                EnableAllInventory(true);
                                EventDispatcher.Instance.Raise(new EpicInventoryStateChangedEvent()
                                {
                                    Enabled = true,
                                    InventoryItem = itemEpic,
                                });
                            });
                    }
                    else
                    {
                        // When the special slot has no stock, it shrinks over 0.75 seconds and
                        // only then is deactivated and toggled off.
                        DOTween.Sequence()
                            .Append(itemEpic.transform.DOScale(Vector3.zero, epicLayoutHideDuration))
                            .SetEase(Ease.InBack)
                            .OnComplete(() =>
                            {
                                itemEpic.gameObject.SetActive(false);
                                itemEpic.SetToggle(false, false);
                                EnableAllInventory(true);
                                EventDispatcher.Instance.Raise(new EpicInventoryStateChangedEvent()
                                {
                                    Enabled = false,
                                    InventoryItem = itemEpic,
                                });
                            });
                    }
                }
                else
                {
                    // Other slots wait for the special slot to shrink before sliding, or move at
                    // once when it is appearing; each of these tweens re-enables touch when it
                    // completes.
                    var delay = hasCountAvailable ? 0f : epicLayoutHideDuration;
                    DOTween.Sequence()
                        .AppendInterval(delay)
                        .Append(position.Key.transform.DOLocalMove(vector, epicLayoutShowDuration).SetEase(Ease.InOutSine))
                        .OnComplete(() =>
                        {
                            EnableAllInventory(true);
                        });
                }
            }
            else
            {
                // Without animation every slot jumps to its place immediately.
                position.Key.transform.localPosition = vector;
            }
        }
    }
}
