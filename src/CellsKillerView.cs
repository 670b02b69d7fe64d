using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

/// <summary>
/// The sheriff over a Sheriff level's board: he walks along his track as the moves run out
/// (SetPosition 1 = far, 0 = at the board), shows a message, and at 0 moves offers a choice:
/// bombs on the marked cells (m_btnBomb) or pay GameData.InstantSherifMovesPrice coins
/// (m_btnGiveMoves); MovesToAdd moves follow either way. After a bombing a give-up button
/// (m_btnGiveUp) lets the player leave the level.
/// </summary>
public class CellsKillerView : MonoBehaviour
{
    private readonly object ANIMATION_ID_SHINE = UniqueAnimationId.Get();

    [SerializeField] private Transform m_sheriff;
    [SerializeField] private Transform m_bomb;
    [SerializeField] private GameObject m_shine;
    [SerializeField] private Text m_message;
    [SerializeField] private Text m_movesToAddLabel;
    [SerializeField] private GameObject m_dialog;
    [SerializeField] private Button m_btnBomb;
    [SerializeField] private Button m_btnGiveMoves;
    [SerializeField] private Button m_btnGiveUp;
    [SerializeField] private float m_trackLength = 300f;

    private Action m_onBomb;
    private Action m_onGiveMoves;
    private float m_position = 1f;
    private Vector3 m_sheriffStart;
    private bool m_isStartSaved;

    public Transform Bomb
    {
        get { return m_bomb != null ? m_bomb : transform; }
    }

    public float Position
    {
        get { return m_position; }
    }

    public string Message
    {
        get { return m_message != null ? m_message.text : string.Empty; }
    }

    public bool IsDialogShown
    {
        get { return m_onBomb != null || m_onGiveMoves != null; }
    }

    private void Awake()
    {
        if (m_btnBomb != null)
        {
            m_btnBomb.onClick.AddListener(OnBombClick);
        }

        if (m_btnGiveMoves != null)
        {
            m_btnGiveMoves.onClick.AddListener(OnGiveMovesClick);
        }

        if (m_btnGiveUp != null)
        {
            m_btnGiveUp.onClick.AddListener(OnGiveUpClick);
            m_btnGiveUp.gameObject.SetActive(false);
        }

        if (m_dialog != null)
        {
            m_dialog.SetActive(false);
        }
    }

    public Transform GetSherif()
    {
        return m_sheriff != null ? m_sheriff : transform;
    }

    /// <summary>
    /// Moves the sheriff along his track: 1 is its far end, 0 its end at the board.
    /// </summary>
    public void SetPosition(float fraction)
    {
        m_position = Mathf.Clamp01(fraction);
        var sheriff = GetSherif();
        if (!m_isStartSaved)
        {
            m_sheriffStart = sheriff.localPosition;
            m_isStartSaved = true;
        }

        var target = m_sheriffStart + new Vector3(-(1f - m_position) * m_trackLength, 0f, 0f);
        sheriff.DOLocalMove(target, 0.5f);
    }

    public void StartAngerShine()
    {
        if (m_shine == null)
        {
            return;
        }

        DOTween.Kill(ANIMATION_ID_SHINE, false);
        m_shine.SetActive(true);
        m_shine.transform.localScale = Vector3.one;
        DOTween.Sequence().SetId(ANIMATION_ID_SHINE)
            .Append(m_shine.transform.DOScale(1.2f, 0.3f))
            .Append(m_shine.transform.DOScale(1f, 0.3f))
            .SetLoops(3)
            .OnComplete(() => m_shine.SetActive(false));
    }

    public void SetMessage(string message)
    {
        SetMessage(message, false);
    }

    public void SetMessage(string message, bool angry)
    {
        if (m_message != null)
        {
            m_message.text = message;
        }

        if (angry)
        {
            StartAngerShine();
        }
    }

    public void ShowDialog(int movesToAdd, Action onBomb, Action onGiveMoves)
    {
        m_onBomb = onBomb;
        m_onGiveMoves = onGiveMoves;
        if (m_movesToAddLabel != null)
        {
            m_movesToAddLabel.text = "+" + movesToAdd;
        }

        if (m_dialog != null)
        {
            m_dialog.SetActive(true);
        }
    }

    public void AddBtnGiveUp()
    {
        if (m_btnGiveUp != null)
        {
            m_btnGiveUp.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The player lets the sheriff bomb the marked cells.
    /// </summary>
    public void OnBombClick()
    {
        var action = m_onBomb;
        CloseDialog();
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// The player pays the sheriff off; without the coins the coin shop opens and the choice stays.
    /// </summary>
    public void OnGiveMovesClick()
    {
        var price = new Price {Currency = CurrencyType.Coin, Amount = GameData.Instanse.InstantSherifMovesPrice};
        if (CurrencyHelper.TryPay(price, false, false, "sheriff") != PaymentResult.Success)
        {
            Logger.Log("CellsKillerView: not enough coins to pay the sheriff");
            DialogShop.CreateAndShow(ShopType.Coin);
            return;
        }

        var action = m_onGiveMoves;
        CloseDialog();
        if (action != null)
        {
            action();
        }
    }

    private void OnGiveUpClick()
    {
        DialogLevelFailed.CreateAndShow(true);
    }

    private void CloseDialog()
    {
        m_onBomb = null;
        m_onGiveMoves = null;
        if (m_dialog != null)
        {
            m_dialog.SetActive(false);
        }
    }
}
