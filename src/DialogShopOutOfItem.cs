/*
 * Offers an instant fix, paid in coins, when the player runs out of moves or free cells. Setting
 * Type stores the shop type and calls Decoration, which takes price and message from GameData for
 * OutOfMoves and otherwise for the saw offer. OnClick spends the coins through BuyForCoin. On
 * success the matching shop dialog closes, and after its hide animation the reward is granted and
 * the game is revived.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;

public class DialogShopOutOfItem : DialogShopScrollItemBase
{
    [UnityEngine.SerializeField] private Text m_message;
    [UnityEngine.SerializeField] private Text m_btnLabel;
    [UnityEngine.SerializeField] private Text m_priceLabel;

    private ShopType m_shopType;
    /// <summary>
    /// Chosen in Decoration and reused by OnClick, so Type must be set before a click.
    /// </summary>
    private ObscuredInt m_price;

    /// <summary>
    /// Empty override stops the base from drawing at Start; the Type setter draws instead.
    /// </summary>
    protected override void Start()
    {
    }

    protected override void Decoration()
    {
        // Any type other than OutOfMoves is treated as the out-of-cells offer.
        if (m_shopType == ShopType.OutOfMoves)
        {
            m_price = GameData.Instanse.InstantMovesPrice;
            // The {0} placeholder becomes the number of moves granted.
            m_message.text = Localizator.Instance.Get("outOfMoves.dialog.message").Replace("{0}",
                                 GameData.Instanse.InstantMovesCount.ToString());
        }
        else
        {
            m_price = GameData.Instanse.InstantSawPrice;
            m_message.text = Localizator.Instance.Get("outOfFreeCells.dialog.message");
        }


        m_btnLabel.text = Localizator.Instance.Get("dialog.shop.button.buyFor");
        m_priceLabel.text = m_price.ToString();

        base.Decoration();
    }

    public override void OnClick()
    {
        BuyForCoin(m_price, SuccessPurchaseByCoin, true, "dlg_out_of_item");
        base.OnClick();
    }

    private void SuccessPurchaseByCoin()
    {
        DialogBaseHelper.AddCallbackOnEvent<DialogGeneric2>(CloseDialogByType(m_shopType),
            DialogState.EndHideAnimation, () =>
            {
                // Out of cells: one PgotSaw is added, and ReviveEvent is passed as the callback of
                // the service inventory update.
                if (m_shopType == ShopType.OutOfCells)
                {
                    UpdateGameInventory(CurrencyType.PgotSaw, 1, () => { EventDispatcher.Instance.Raise(new ReviveEvent()); });
                }
                else
                {
                    // Out of moves: announce the extra moves, then give the respawn the board's
                    // win drop sequence with single-element switch and weight arrays left at their
                    // defaults, then revive.
                    EventDispatcher.Instance.Raise(new MovesPurchasedEvent()
                    {
                        Amount = GameData.Instanse.InstantMovesCount
                    });
                    EventDispatcher.Instance.Raise(new RespawnSetSpawnSequence
                    { 
                        FirstDropSequence = GameManager.Instance.GameBoard.Respawn.GetWinDropSequence(), 
                        SecondDropSequence = string.Empty, 
                        SequenceSwitch = new DropSequenceSwitch[1],
                        CustomDropWeights = new RandomPieceWeightModifier[1]});
                    
                    EventDispatcher.Instance.Raise(new ReviveEvent());
                }

            });
    }

    public ShopType Type
    {
        get { return m_shopType; }
        set
        {
            m_shopType = value;
            Decoration();
        }
    }
}
