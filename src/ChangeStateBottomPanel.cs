using UnityEngine;

/// <summary>
/// The Game scene's bottom panel, which switches between the inventory and the piece shop. Hiding the
/// shop reports its phases (Hiding, then Hided) through ShopAnimationActionEvent; a shop that is not
/// shown is left alone.
/// </summary>
public class ChangeStateBottomPanel : MonoBehaviour
{
    private bool m_isShopShown;

    public void OnHideShop()
    {
        if (!m_isShopShown)
        {
            return;
        }

        m_isShopShown = false;
        EventDispatcher.Instance.Raise(new ShopAnimationActionEvent { Action = ShopAnimationAction.Hiding });
        EventDispatcher.Instance.Raise(new ShopAnimationActionEvent { Action = ShopAnimationAction.Hided });
    }
}
