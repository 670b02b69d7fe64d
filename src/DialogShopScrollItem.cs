/*
 * Builds one product row of the shop. At Start it creates a DialogShopScrollInapps child for each
 * PurchaseData in Data.Purchases and locks them while the product is not yet active, then lets the
 * base Start draw the row. Decoration moves the sale flag onto the child at Sale.Position, or
 * hides it when that position is past the last child. It colours title, background and flag from
 * serialized palettes indexed by the product's and the sale's colour indices.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogShopScrollItem : DialogShopScrollItemBase
{
    /// <summary>
    /// Indexed by ProductData.ColorIndex for title and back and by SaleData.ColorIndex for the
    /// flag; an index past an array's length throws.
    /// </summary>
    [SerializeField] private Color[] m_colorsTitle;
    [SerializeField] private Color[] m_colorsBack;
    [SerializeField] private Color[] m_colorsFlag;
    
    [SerializeField] private Image m_titleBack;
    [SerializeField] private Image m_itemBack;
    [SerializeField] private Transform m_flag;
    [SerializeField] private TextMeshProUGUI m_titleLabel;
    [SerializeField] private TextMeshProUGUI m_titleFlag;

    /// <summary>
    /// Child transforms in purchase order; Decoration indexes them by sale position.
    /// </summary>
    private List<Transform> m_items;
    public ProductData Data { get; set; }

    protected override void Start()
    {
        GameObject itemPrefab = ResourcesManager.Instance.Load<GameObject>("Dialogs/Shop/DialogShopScrollInapps", true);
        m_items = new List<Transform>();

        foreach (PurchaseData data in Data.Purchases)
        {
            DialogShopScrollInapps item = DialogShop.AddScrollItem(itemPrefab, transform).GetComponent<DialogShopScrollInapps>();
            item.Data = data;
            // Runs before the child's own Start, so its button text is set when it draws.
            item.SetLock(!Data.IsActive, Data.UnlockLevel);
            m_items.Add(item.transform);
        }

        // base.Start calls Decoration, which needs m_items filled, so it comes after the loop.
        base.Start();
    }

    protected override void Decoration()
    {
        // With 3 children, Position 1 puts the flag on the second one, while Position 3 or more
        // hides it.
        if (Data.Sale.Position < m_items.Count)
        {
            m_flag.SetParent(m_items[Data.Sale.Position], false);
        }
        
        m_flag.gameObject.SetActive(Data.Sale.Position < m_items.Count);

        // Rows with fewer than three items are spaced by 15; fuller rows overlap by 10.
        GetComponent<HorizontalLayoutGroup>().spacing = m_items.Count < 3 ? 15 : -10;
        m_titleLabel.text = Localizator.Instance.Get(Data.Title);
        m_titleFlag.text = Localizator.Instance.Get(Data.Sale.Label);
        m_flag.GetComponent<Image>().color = m_colorsFlag[Data.Sale.ColorIndex];
        m_titleBack.color = m_colorsTitle[Data.ColorIndex];
        m_itemBack.color = m_colorsBack[Data.ColorIndex];
    }
}
