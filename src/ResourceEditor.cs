/*
 * Edits one currency's amount. Start shows the currency's bonus icon and its current value: lives
 * come from LifeController, and other currencies from the stored value under the currency's name.
 * Each edit writes the typed number straight back.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class ResourceEditor : MonoBehaviour
{
    [SerializeField] private CurrencyType m_currency;
    [SerializeField] private GameObject m_ico;
    [SerializeField] private InputField m_input;

    // Use this for initialization
    private void Start ()
	{
	    m_ico.GetComponent<ImageLoader>().TexturePath =
	        CurrencyHelper.GetCurrencyTextureByType(m_currency, WantFromResourceTexture.Bonus);

	    if (m_currency == CurrencyType.Life)
	        m_input.text = LifeController.Instance.CurrentLivesCount.ToString();
        else
	        m_input.text = (Config.UserManager.Instance.GetValue<ObscuredInt>(m_currency.ToString(), (ObscuredInt)0)).ToString();
	}

    public void OnValueChanged(string text)
    {
        int value;
        // When parsing fails, value is 0, so non-numeric text turns red and writes 0 for ordinary
        // currencies.
        var isOk = int.TryParse(text.Trim(), out value);
        m_input.textComponent.color = isOk ? new Color(0f, 0f, 0f, 1f) : new Color(1f, 0f, 0f, 1);

        if (m_currency == CurrencyType.Life)
        {
            // Lives are rebuilt rather than stored: the stored count is set to -1, then AddLife
            // runs once for each step from CurrentLivesCount up to value.
            Config.UserManager.Instance.SetValue("Lives/Current", (ObscuredInt)(-1));
            for (var iii = LifeController.Instance.CurrentLivesCount; iii < value; ++iii)
	            LifeController.Instance.AddLife();
        }
	    else
        {
	        Config.UserManager.Instance.SetValue(m_currency.ToString(), (ObscuredInt)value);
        }
    }
}
