/*
 * Drives the game's dialogs end to end through GameTest's host. Each test boots to the title
 * screen, opens a dialog through its factory, and advances frames with Host.RunFrame or
 * Host.RunUntil until a state is reached. It then asserts on the dialog stack count, on currencies
 * held in UserManager, or on UI text. The paid-answer switch bfgPurchaseAndroid.TestAnswerPaid is
 * static and outlives each test instance, so it is cleared on both construction and disposal.
 * RunUntil returns false when its frame budget runs out, and each call is wrapped in an assertion
 * so a stalled dialog fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The dialog stack, the shop and the purchases, through the game booted as the example host boots it (its
// dialog prefabs completed by DialogPrefabs): dialogs are opened by the game's own factories, their buttons
// pressed through their onClick events, the back key through the input, and the store answers through the
// Big Fish SDK stand-in.
public class DialogTests : GameTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, but static state carries over, so the
    /// paid-answer switch is cleared before each test starts.
    /// </summary>
    public DialogTests()
    {
        bfgPurchaseAndroid.TestAnswerPaid = false;
    }

    public override void Dispose()
    {
        // The switch is cleared before the base teardown runs, so a test that turned it on still
        // leaves the next test with unpaid store answers.
        bfgPurchaseAndroid.TestAnswerPaid = false;
        base.Dispose();
    }

    private static void SetAmount(CurrencyType currency, int amount)
    {
        // The key is the enum member's name, so CurrencyType.Coin is stored under "Coin". The
        // value is written as ObscuredInt, the type the game reads it back as.
        UserManager.Instance.SetValue<ObscuredInt>(currency.ToString(), amount);
    }

    private static bool StackIsEmpty()
    {
        // Serves as the RunUntil condition after a close: it holds once DialogsController counts
        // zero open dialogs.
        return DialogsController.Instance.GetCountDialogs() == 0;
    }

    [Fact]
    public void MessageBoxGoesThroughItsStatesAndItsButtonClosesIt()
    {
        StartToTitle();
        var states = new List<DialogState>();
        // Only transitions of message boxes are recorded, in the order they are raised, so the
        // final assertion can compare the whole lifecycle.
        EventDispatcher.Instance.AddListener<DialogChangedStateEvent>(e =>
        {
            if (e.Self is DialogMessageBox)
            {
                states.Add(e.Self.CurrentDialogState);
            }
        });
        bool pressed = false;
        // The builder calls chain on the returned box. The empty DialogButtonDef still produces a
        // button, and the label check below shows it reads "OK".
        DialogMessageBox box = DialogMessageBox.CreateAndShow()
            .AddTitle("Title")
            .SetMessage("Message")
            .AddButton(new DialogButtonDef(), () => pressed = true);

        Assert.Same(box, WaitForDialog<DialogMessageBox>(120));
        // As the first dialog opened, it is named dialog_1 and gets sorting order 1; in the
        // back-key test the second dialog gets order 2.
        Assert.Equal("dialog_1", box.name);
        Assert.Equal(1, box.DialogCanvas.sortingOrder);
        Assert.Equal("OK", box.GetComponentInChildren<ButtonScript>().GetComponentInChildren<Text>().text);

        // Pressing does not run the callback at once: pressed is still false right after, and only
        // turns true on a later frame, by which time the stack is already empty.
        Press(box, 0);
        Assert.False(pressed);
        Assert.True(Host.RunUntil(() => pressed, 60));
        Assert.True(StackIsEmpty());
        // The canvas object can still be found until one more frame has run.
        Host.RunFrame();
        Assert.Null(GameObject.Find("CanvasDialog(Clone)"));
        // The expected sequence is exact: each state appears once, in show-then-hide order, and
        // Displayed is not raised again while hiding.
        Assert.Equal(new[]
        {
            DialogState.Began, DialogState.StartShowAnimation, DialogState.EndShowAnimation, DialogState.Displayed,
            DialogState.StartHideAnimation, DialogState.EndHideAnimation
        }, states);
    }

    // Only one dialog animates at a time; the back key closes the top dialog unless it ignores the key.
    [Fact]
    public void BackKeyClosesTheTopDialogOnly()
    {
        StartToTitle();
        var keys = new List<KeyCode>();
        EventDispatcher.Instance.AddListener<HardwareButtonEvent>(e => keys.Add(e.KeyCode));
        DialogMessageBox first = DialogMessageBox.CreateAndShow();
        DialogMessageBox second = DialogMessageBox.CreateAndShow();
        Host.RunFrame();
        // Only one dialog animates at a time. On the first frame the first box is animating in,
        // and the second waits in BeganWaiting.
        Assert.Equal(DialogState.StartShowAnimation, first.CurrentDialogState);
        Assert.Equal(DialogState.BeganWaiting, second.CurrentDialogState);
        Assert.True(Host.RunUntil(() => second.CurrentDialogState == DialogState.Displayed, 120));
        Assert.Equal(2, second.DialogCanvas.sortingOrder);

        Host.PressKey(KeyCode.Escape);
        Assert.True(Host.RunUntil(() => DialogsController.Instance.GetCountDialogs() == 1, 60));
        // Once the count drops to 1, the closed box may already be destroyed, which Unity's
        // overloaded == reports as null; that is why either outcome passes.
        Assert.True(second == null || second.CurrentDialogState == DialogState.EndHideAnimation);
        Assert.Equal(DialogState.Displayed, first.CurrentDialogState);
        // A single Escape press raises exactly one HardwareButtonEvent.
        Assert.Equal(new List<KeyCode> { KeyCode.Escape }, keys);

        DialogLoading loading = DialogLoading.CreateAndShow();
        WaitForDialog<DialogLoading>(120);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(30);
        // DialogLoading ignores the back key: after 30 frames it is still Displayed, and the stack
        // still holds it plus the first box, giving two.
        Assert.Equal(DialogState.Displayed, loading.CurrentDialogState);
        Assert.Equal(2, DialogsController.Instance.GetCountDialogs());
    }

    [Fact]
    public void BackKeyWithNoDialogAsksToQuit()
    {
        StartToTitle();
        bool quit = false;
        // Quitting is observed as a logged message whose text is exactly "Application.Quit".
        Debug.MessageLogged += (condition, stackTrace, type) => quit |= condition == "Application.Quit";

        Host.PressKey(KeyCode.Escape);
        // With no dialog open, Escape opens DialogExit, and its first button confirms the quit.
        DialogExit exit = WaitForDialog<DialogExit>(120);
        Press(exit, 0);

        Assert.True(Host.RunUntil(() => quit, 60));
        Assert.True(StackIsEmpty());
    }

    [Fact]
    public void EveryShopLayoutOpensAndCloses()
    {
        StartToTitle();
        // Every ShopType value is tried in turn. Each must close on Escape before the next one
        // opens, so each iteration starts with an empty stack.
        foreach (ShopType type in Enum.GetValues(typeof(ShopType)))
        {
            DialogShop shop = DialogShop.CreateAndShow(type);
            Assert.Same(shop, WaitForDialog<DialogShop>(120));
            // An offer counts in any of three forms: a shop item that has data, a scrolling in-app
            // list, or an out-of-item panel.
            int offers = shop.GetComponentsInChildren<DialogShopItem>().Count(item => item.Data != null)
                + shop.GetComponentsInChildren<DialogShopScrollInapps>().Length
                + shop.GetComponentsInChildren<DialogShopOutOfItem>().Length;
            Assert.True(offers > 0, type + " shows no offer");

            Host.PressKey(KeyCode.Escape);
            Assert.True(Host.RunUntil(StackIsEmpty, 60), type + " did not close");
        }
    }

    // A booster for coins: the confirm box, then the coins go, the shop closes and the booster comes
    // with the reward pop-up.
    [Fact]
    public void BoosterBoughtForCoinsAfterTheConfirmBox()
    {
        StartToTitle();
        // A known balance of 500 lets the price be checked by difference.
        SetAmount(CurrencyType.Coin, 500);
        int saws = Amount(CurrencyType.PgotSaw);
        DialogShop shop = DialogShop.CreateAndShow(ShopType.Lightning);
        WaitForDialog<DialogShop>(120);
        DialogShopItem offer = shop.GetComponentsInChildren<DialogShopItem>().First(item => item.Index == 0);
        Assert.Equal(CurrencyType.PgotSaw, offer.Data.Purchase.Currency);

        // The click only opens the confirm box; the balance stays at 500 until the box's first
        // button is pressed.
        offer.Button.onClick.Invoke();
        DialogMessageBox confirm = WaitForDialog<DialogMessageBox>(120);
        Assert.Equal(500, Amount(CurrencyType.Coin));
        Press(confirm, 0);

        // The deduction is already visible right after the confirm press, before the
        // DialogBuyInventory reward dialog appears.
        Assert.Equal(500 - (int)offer.Data.Price.Amount, Amount(CurrencyType.Coin));
        WaitForDialog<DialogBuyInventory>(120);
        Assert.Equal(saws + 1, Amount(CurrencyType.PgotSaw));
        Assert.True(Host.RunUntil(StackIsEmpty, 300));
    }

    // Lives are refilled up to the cap, whatever the offer's amount.
    [Fact]
    public void LivesBoughtForCoinsRefillToTheCap()
    {
        StartToTitle();
        SetAmount(CurrencyType.Coin, 500);
        // Locking a life and then consuming it removes one, so the count starts one below the cap.
        LifeController.Instance.LockLife();
        LifeController.Instance.ConsumeLockedLife();
        Assert.Equal(LifeController.Instance.MaxLivesCount - 1, LifeController.Instance.CurrentLivesCount);

        DialogShop shop = DialogShop.CreateAndShow(ShopType.Life);
        WaitForDialog<DialogShop>(120);
        shop.GetComponentInChildren<DialogShopItem>().Button.onClick.Invoke();
        Press(WaitForDialog<DialogMessageBox>(120), 0);

        // 410 is 500 minus the life offer's 90-coin price.
        Assert.Equal(410, Amount(CurrencyType.Coin));
        WaitForDialog<DialogBuyInventory>(120);
        // The count lands exactly on MaxLivesCount.
        Assert.Equal(LifeController.Instance.MaxLivesCount, LifeController.Instance.CurrentLivesCount);
        Assert.True(Host.RunUntil(StackIsEmpty, 300));
    }

    // Short of coins: the box offers the coin shop, which offers the packs that cover the shortfall.
    [Fact]
    public void ShortOfCoinsTheCoinOfferOpens()
    {
        StartToTitle();
        // With only 20 coins, offer index 1 of the John shop cannot be paid for, so confirming its
        // box leads to the coin shop instead of a purchase.
        SetAmount(CurrencyType.Coin, 20);
        DialogShop shop = DialogShop.CreateAndShow(ShopType.John);
        WaitForDialog<DialogShop>(120);
        shop.GetComponentsInChildren<DialogShopItem>().First(item => item.Index == 1).Button.onClick.Invoke();

        Press(WaitForDialog<DialogMessageBox>(120), 0);
        DialogShop offer = null;
        // Looks for a displayed coin shop among the open DialogShop instances. The assignment
        // inside the lambda is how the found dialog gets out of RunUntil.
        Assert.True(Host.RunUntil(() => (offer = DialogsController.Instance.GetDialog<DialogShop>().Cast<DialogShop>()
            .FirstOrDefault(d => d.DialogType == ShopType.Coin && d.CurrentDialogState == DialogState.Displayed)) != null, 120));
        int[] amounts = offer.GetComponentsInChildren<DialogShopItem>().OrderBy(item => item.Index).Select(item => (int)item.Data.Purchase.Amount).ToArray();

        // The balance stays at 20, which shows nothing was bought along the way.
        Assert.Equal(new[] { 500, 2800 }, amounts);
        Assert.Equal(20, Amount(CurrencyType.Coin));
    }

    // The store answers unpaid: the loading box goes, the failure box comes, nothing is credited. An answer
    // made paid by the test is refused by the purchase guard (placeholder key), and the cheat is noted.
    [Fact]
    public void RealMoneyPurchaseEndsRefused()
    {
        StartToTitle();
        int coins = Amount(CurrencyType.Coin);
        DialogShop shop = DialogShop.CreateAndShow(ShopType.Coin);
        WaitForDialog<DialogShop>(120);
        DialogShopItem offer = shop.GetComponentsInChildren<DialogShopItem>().First(item => item.Index == 0);
        // A non-empty PurchaseId marks index 0 of the coin shop as a real-money offer.
        Assert.False(string.IsNullOrEmpty(offer.Data.PurchaseId));

        offer.Button.onClick.Invoke();
        Press(WaitForDialog<DialogMessageBox>(120), 0);
        // Once the loading dialog has gone, the failure box is the only dialog left, so the count
        // is one. Coins are unchanged and the cheat flag is still 0.
        Assert.True(Host.RunUntil(() => DialogsController.Instance.GetCountDialogs() == 1, 120));
        Assert.Equal(coins, Amount(CurrencyType.Coin));
        Assert.Equal(0, (int)UserManager.Instance.GetValue<ObscuredInt>("IsCheating", 0));

        bfgPurchaseAndroid.TestAnswerPaid = true;
        offer.Button.onClick.Invoke();
        DialogMessageBox refused = WaitForDialog<DialogMessageBox>(120);
        // With the answer marked paid, the guard sets IsCheating to 1 and credits nothing. The box
        // that is shown carries the localized unsuccessful-purchase title.
        Assert.Equal(1, (int)UserManager.Instance.GetValue<ObscuredInt>("IsCheating", 0));
        Assert.Equal(coins, Amount(CurrencyType.Coin));
        Assert.Contains(refused.GetComponentsInChildren<Text>(), text => text.text == Localizator.Instance.Get("inapps.unsuccessfullyPurchased.dialog.title"));
    }

    // The toggles show "on" when unchecked; a change is stored at once and shown again next time.
    [Fact]
    public void SettingsTogglesChangeAndKeepTheirSettings()
    {
        StartToTitle();
        DialogSetting setting = DialogSetting.CreateAndShow();
        WaitForDialog<DialogSetting>(120);
        Toggle sound = setting.GetComponentsInChildren<Toggle>().First(t => t.name == "Sound");
        // An unchecked toggle means the setting is on, so Sound starts unchecked.
        Assert.False(sound.isOn);

        // Setting isOn stores Sound as false straight away, leaves Music at true, and changes the
        // label to "Sound off".
        sound.isOn = true;
        Assert.False(UserManager.Instance.GetValue("Sound", true));
        Assert.True(UserManager.Instance.GetValue("Music", true));
        Assert.Contains(setting.GetComponentsInChildren<Text>(), text => text.text == "Sound off");

        setting.OnButtonClose();
        Assert.True(Host.RunUntil(StackIsEmpty, 60));
        DialogSetting again = DialogSetting.CreateAndShow();
        WaitForDialog<DialogSetting>(120);
        // The reopened dialog reads the stored values back: Sound comes back checked and Music
        // unchecked.
        Assert.True(again.GetComponentsInChildren<Toggle>().First(t => t.name == "Sound").isOn);
        Assert.False(again.GetComponentsInChildren<Toggle>().First(t => t.name == "Music").isOn);
    }

    // The starter pack's offer runs for GameData's delay (48 hours) from its first showing.
    [Fact]
    public void StarterPackTimerRunsFromItsDelay()
    {
        StartToTitle();
        Assert.Equal(TimeSpan.FromHours(48), GameData.Instanse.Packs[0].Delay);
        // With the stamp 47 hours back, under one hour of the 48-hour delay remains, so after one
        // frame the button's text starts with "59m".
        UserManager.Instance.SetValue<DateTime>("starterPackTimeStamp", TimeController.Instance.UtcNow() - TimeSpan.FromHours(47));

        StarterPackButton button = Host.SynthesizeObject("StarterPackButton").GetComponent<StarterPackButton>();
        Host.RunFrame();
        Assert.StartsWith("59m", button.GetComponentInChildren<Text>().text);

        // At 49 hours the delay has passed. The new button is destroyed within one frame (Unity's
        // == null covers destroyed objects), and starterPackFinish is stored as true.
        UserManager.Instance.SetValue<DateTime>("starterPackTimeStamp", TimeController.Instance.UtcNow() - TimeSpan.FromHours(49));
        StarterPackButton expired = Host.SynthesizeObject("StarterPackButton").GetComponent<StarterPackButton>();
        Host.RunFrame();
        Assert.True(expired == null);
        Assert.True(UserManager.Instance.GetValue("starterPackFinish", false));
    }
}
