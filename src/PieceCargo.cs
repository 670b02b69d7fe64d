using UnityEngine;

/// <summary>
/// The resource badge on a piece that carries cargo ("GameBoard/Cargo").
/// </summary>
public class PieceCargo : MonoBehaviour
{
    private CurrencyType m_currencyType;

    public CurrencyType CurrencyType
    {
        get { return m_currencyType; }
        set { m_currencyType = value; }
    }

    public void Init()
    {
        var image = GetComponentInChildren<SpriteRenderer>();
        if (image != null)
        {
            image.sprite = ResourcesManager.Instance.Load<Sprite>(CurrencyHelper.GetCurrencyTextureByType(m_currencyType, WantFromResourceTexture.Bonus));
        }
    }
}
