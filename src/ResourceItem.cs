using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A resource counter of the map's top panel (tagged CoinUI, StoneUI, ...): shows the player's
/// amount of its currency and is where reward icons fly to. A reward announced before its icons
/// fly (UpdateAccordanceWithMapDefForUiEvent) is held back from the shown amount until the first
/// icon lands (UpdateTextResourceWidthAnimationEvent), which counts the number up.
/// </summary>
public class ResourceItem : MonoBehaviour, IResourceEndPosition
{
    private const float COUNT_TIME = 0.5f;

    [SerializeField] private CurrencyType m_currency = CurrencyType.Coin;
    [SerializeField] private Text m_text;
    [SerializeField] private Transform m_target;

    private readonly object ANIMATION_ID = UniqueAnimationId.Get();
    private int m_withheld;
    private int m_shown;

    public CurrencyType Currency
    {
        get { return m_currency; }
    }

    public int ShownValue
    {
        get { return m_shown; }
    }

    /// <summary>
    /// Shared formatting of resource counts: plain up to 9999, then thousands with a "K" (12500
    /// gives "12.5K") and millions with an "M".
    /// </summary>
    public static string GetStringResourceCount(int count)
    {
        if (count >= 1000000)
        {
            return (count / 1000000f).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + "M";
        }

        if (count >= 10000)
        {
            return (count / 1000f).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + "K";
        }

        return count.ToString();
    }

    private void Awake()
    {
        EventDispatcher.Instance.AddListener<UpdateResourceValueEvent>(OnUpdateResourceValueEvent);
        EventDispatcher.Instance.AddListener<UpdateAccordanceWithMapDefForUiEvent>(OnUpdateAccordanceWithMapDefForUiEvent);
        EventDispatcher.Instance.AddListener<UpdateTextResourceWidthAnimationEvent>(OnUpdateTextResourceWidthAnimationEvent);
    }

    private void Start()
    {
        Show(StoredValue() - m_withheld);
    }

    private void OnDestroy()
    {
        DOTween.Kill(ANIMATION_ID);
        EventDispatcher.Instance.RemoveListener<UpdateResourceValueEvent>(OnUpdateResourceValueEvent);
        EventDispatcher.Instance.RemoveListener<UpdateAccordanceWithMapDefForUiEvent>(OnUpdateAccordanceWithMapDefForUiEvent);
        EventDispatcher.Instance.RemoveListener<UpdateTextResourceWidthAnimationEvent>(OnUpdateTextResourceWidthAnimationEvent);
    }

    public Transform GetResourceEndGameObject()
    {
        return m_target != null ? m_target : transform;
    }

    public bool IsCurrencyExist(CurrencyType type)
    {
        return type == m_currency;
    }

    private int StoredValue()
    {
        return Config.UserManager.Instance.GetValue(m_currency.ToString(), (ObscuredInt)0);
    }

    private void OnUpdateResourceValueEvent(UpdateResourceValueEvent e)
    {
        if (e.Currency == m_currency)
        {
            DOTween.Kill(ANIMATION_ID);
            Show(e.Total - m_withheld);
        }
    }

    private void OnUpdateAccordanceWithMapDefForUiEvent(UpdateAccordanceWithMapDefForUiEvent e)
    {
        if (e.ItemType == m_currency)
        {
            m_withheld += e.RewardValue;
            Show(StoredValue() - m_withheld);
        }
    }

    private void OnUpdateTextResourceWidthAnimationEvent(UpdateTextResourceWidthAnimationEvent e)
    {
        if (e.type != m_currency)
        {
            return;
        }

        m_withheld = Mathf.Max(0, m_withheld - (e.newValue - e.oldValue));
        DOTween.Kill(ANIMATION_ID);
        Show(e.oldValue);
        float shown = e.oldValue;
        DOTween.Sequence()
            .SetId(ANIMATION_ID)
            .AppendInterval(e.startDelay)
            .Append(DOTween.To(() => shown, x => { shown = x; Show(Mathf.RoundToInt(x)); }, e.newValue, COUNT_TIME));
    }

    private void Show(int value)
    {
        m_shown = value;
        if (m_text != null)
        {
            m_text.text = GetStringResourceCount(value);
        }
    }
}
