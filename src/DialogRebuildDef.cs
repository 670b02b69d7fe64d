using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a DialogRebuild shows and does: its mode, texts, prices, the resource a Create produces,
/// the PriceContainer tag a Rebuild records as paid, and the quest state to force on close
/// (FsmState.None: none). A class, so the dialog's mode switch to Shop is seen by its owner.
/// </summary>
public class DialogRebuildDef
{
    private string m_text = string.Empty;
    private string m_btnText = string.Empty;
    private List<Price> m_prieces = new List<Price>();
    private FsmState m_forceTransitionsToStateOnClose = FsmState.None;

    public DialogRebuildMode Mode { get; set; }

    public string Text
    {
        get { return m_text; }
        set { m_text = value ?? string.Empty; }
    }

    public string BtnText
    {
        get { return m_btnText; }
        set { m_btnText = value ?? string.Empty; }
    }

    public List<Price> Prieces
    {
        get { return m_prieces; }
        set { m_prieces = value ?? new List<Price>(); }
    }

    public bool AllowShop { get; set; }

    public bool DisableOnCancel { get; set; }

    public Price ProducedResource { get; set; }

    public FsmState ForceTransitionsToStateOnClose
    {
        get { return m_forceTransitionsToStateOnClose; }
        set { m_forceTransitionsToStateOnClose = value ?? FsmState.None; }
    }

    public string PriceContainerTag { get; set; }

    public GameObject Owner { get; set; }
}
