/*
 * Shows a Rebuild-mode map dialog listing the prices of the PriceContainer tagged
 * m_priceContainerTag, and forwards the tag itself in the definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Serialization;

using Sellevo.Core;

using Logger = Sellevo.Core.Logger;

[Serializable]
public class MapDialogDefWantResources : MapDialogDef
{
    [SerializeField]
    private string m_buttonText;

    [SerializeField]
    private string m_priceContainerTag;

    [SerializeField]
    private bool m_allowShop;

    public string ButtonText
    {
        get { return m_buttonText; }
    }

    public string PriceContainerTag
    {
        get { return m_priceContainerTag; }
    }

    public override void Show()
    {
        // SingleOrDefault throws when several PriceContainer components share the tag and gives
        // null when none match.
        var priceContainer = GetComponents<PriceContainer>().SingleOrDefault(e => e.Tag == m_priceContainerTag);
        // Any failed lookup, including an empty or null tag, logs an error; the dialog still opens
        // with an empty price list.
        if (priceContainer == null)
        {
            Logger.LogError("MapDialogDefWantResources: Can't find PriceContainer with m_tag: " + m_priceContainerTag);
        }
        var prices = priceContainer != null ? priceContainer.Prices : new List<Price>();

        var def = new DialogRebuildDef
        {
            Mode = DialogRebuildMode.Rebuild, 
            Text = m_text, 
            BtnText = m_buttonText, 
            Prieces = prices,
            AllowShop = m_allowShop,
            PriceContainerTag = m_priceContainerTag
        };
        CreateAndShow(ref def);
    }
}
