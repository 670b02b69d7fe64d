using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using UserManager = Config.UserManager;

#if UNITY_EDITOR
using UnityEditor;
using UnityEngine.SceneManagement;
#endif

[ExecuteInEditMode]
public class DialogRebuildPrice : MonoBehaviour
{
    [SerializeField] private CurrencyType m_currency;
    [SerializeField] private Int32 m_amount;

    [SerializeField] private ImageLoader m_imageLoader;
    [SerializeField] private Text m_text;
    [SerializeField] private LayoutElement m_LayoutElementEmage;

    public CurrencyType Currency
    {
        get
        {
            return m_currency;
        }
        private set
        {

        }
    }

    private bool m_slashMode = false;

    public bool IsAllowUpdateElementData = true;

    private void UpdateLayoutElementData()
    {
        if (IsAllowUpdateElementData)
        {
            if (m_currency == CurrencyType.SpecialHammer ||
                m_currency == CurrencyType.SpecialHoney ||
                m_currency == CurrencyType.SpecialScissors)
            {
                if (m_LayoutElementEmage != null)
                {
                    m_LayoutElementEmage.preferredHeight = 104;
                    m_LayoutElementEmage.preferredWidth = 104;
                }
            }
        }   
    }

    private void UpdateData()
    {
        UpdateLayoutElementData();

        m_imageLoader.TexturePath = CurrencyHelper.GetCurrencyTextureByType(m_currency, WantFromResourceTexture.Bonus);
        int currentAmount = UserManager.Instance.GetValue(m_currency.ToString(), (ObscuredInt) 0);

        string txt;
        if (!m_slashMode)
            txt = m_amount.ToString();
        else
        {
            string slashColor = currentAmount >= m_amount ? "#5d3813" : "#c41c00";
            txt = string.Format("<color={2}>{0}</color><color=#5d3813>/{1}</color>", currentAmount, m_amount, slashColor);
        }

        m_text.text = txt;
    }

    public void Init(Price def, Boolean slashMode = false)
    {
        m_currency = def.Currency;
        m_amount = (Int32)def.Amount;
        m_slashMode = slashMode;
        UpdateData();
    }

    public void SetColor(Color color)
    {
        m_text.color = color;
    }
}
