/*
 * Shows a Create-mode map dialog using this object's text, button label, shop permission and
 * produced resource, plus the prices of the PriceContainer on the same GameObject whose Tag
 * matches m_priceContainerTag.
 */
using System.Linq;

using UnityEngine;

using Logger = Sellevo.Core.Logger;

public class MapDialogDefCreate : MapDialogDef
{
    [SerializeField] private string m_buttonText = null;
    [SerializeField] private string m_priceContainerTag = null;
    [SerializeField] private Price m_producedResource = default(Price);
    [SerializeField] private bool m_allowShop = false;

    public override void Show()
    {
        // SingleOrDefault returns null when no container matches and throws when more than one
        // container carries the tag.
        var priceContainer = GetComponents<PriceContainer>().SingleOrDefault(e => e.Tag == m_priceContainerTag);
        System.Collections.Generic.List<Price> prices;
        // An empty tag always gives an empty price list without logging. A non-empty tag with no
        // match logs an error and also falls back to an empty list. A null tag is not
        // string.Empty, so it is looked up, and if nothing matches it is logged.
        if (priceContainer == null || m_priceContainerTag == string.Empty)
        {
            prices = new System.Collections.Generic.List<Price>();
            if (m_priceContainerTag != string.Empty)
            {
                Logger.LogError("MapDialogDefCreate: Can't find PriceContainer with m_tag: " + m_priceContainerTag);
            }
        }
        else
        {
            prices = priceContainer.Prices;
        }

        var def = new DialogRebuildDef
        {
            Mode = DialogRebuildMode.Create, 
            Text = m_text, 
            BtnText = m_buttonText, 
            Prieces = prices,
            AllowShop = m_allowShop,
            ProducedResource = m_producedResource
        };
        CreateAndShow(ref def);
    }
}
