/*
 * Builds and sends the game's analytics events through AnalyticsController.Instance.Event,
 * choosing the category enums, the event name, the attached parameter sets and the level and value
 * numbers for level starts and failures, dialogs, buttons, logins, quests, offers, purchases and
 * resource changes. Offer and tap/drag events read static properties that other code fills in
 * beforehand, and this code resets them after sending. Purchase events pass extra parameters
 * through SetCustomParamsForSetsForNextEvent right before each Event call, because the controller
 * clears them once an event is sent. Purchase order ids are kept as a serialized dictionary in
 * user storage: saved per product, read when the purchase is reported, then deleted.
 */
using System;
using System.Collections.Generic;
using Config;
using UnityEngine;
using Object=UnityEngine.Object;
using BFGManager;
using Sellevo.Core;

public static class AnalyticsEvents {
	//------------------------------------------------------------------------
	// Progression:level_start
	public static void SendLevelStart(LevelData level, int stage, AnalyticsDetails3 action) {

		// A level counts as side only if it is flagged side and LevelUtils does not report it as
		// not a real side level; otherwise it is reported under Main.
		bool isSide = level.IsSide && !LevelUtils.CheckIsLevelNotRealSideLevel(level.Id);

		// Level events also attach the Progression set, whose values the controller reads from the
		// running game board and missions.
		AnalyticsController.Instance.Event(AnalyticsDetails1.Progression, isSide ? AnalyticsDetails2.Side : AnalyticsDetails2.Main, action,
											LevelUtils.GetLevelNameForAnalytics(level.Id, stage), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy | AnalyticsSets.Progression);
	}

	//-----------------------------------------------------------------------
	// Progression:level_failed
	public static void SendLevelFailed(LevelData level, int stage) {

		bool isSide = level.IsSide && !LevelUtils.CheckIsLevelNotRealSideLevel(level.Id);

		AnalyticsController.Instance.Event(AnalyticsDetails1.Progression, isSide ? AnalyticsDetails2.Side : AnalyticsDetails2.Main, AnalyticsDetails3.Fail,
											LevelUtils.GetLevelNameForAnalytics(level.Id, stage), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy | AnalyticsSets.Progression);
	}

	//-----------------------------------------------------------------------
	public static void SendRebuildSpecialBuilding(SpecialBuildingType type, int level) {
		// The building level goes into the value argument, and the level argument is set to 0.
		AnalyticsController.Instance.Event(AnalyticsDetails1.Progression, AnalyticsDetails2.Special_building, AnalyticsDetails3.Rebuild, type.ToString(), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy, 0, level);
	}

	//-----------------------------------------------------------------------
	public static void SendDialogShowed(string nameDialog) {
		AnalyticsController.Instance.Event(AnalyticsDetails1.Custom, AnalyticsDetails2.Dialog, AnalyticsDetails3.Showed, nameDialog, AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
	}

	//-----------------------------------------------------------------------
	public static void SendDialogClosed(string nameDialog) {
		AnalyticsController.Instance.Event(AnalyticsDetails1.Custom, AnalyticsDetails2.Dialog, AnalyticsDetails3.Closed, nameDialog, AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
	}

	//-----------------------------------------------------------------------
	public static void SendClickButton(string nameButton) {
		AnalyticsController.Instance.Event(AnalyticsDetails1.Custom, AnalyticsDetails2.Button, AnalyticsDetails3.Click, nameButton, AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
	}

	//-----------------------------------------------------------------------
	public static void SendCustomEvent(string nameEvent) {
		// The controller turns AnalyticsDetails3.None into null, so this event carries no third
		// detail.
		AnalyticsController.Instance.Event(AnalyticsDetails1.Custom, AnalyticsDetails2.Event, AnalyticsDetails3.None, nameEvent, AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
	}

	//-----------------------------------------------------------------------
	public static void SendTapDragEvent(LevelData level, int stage, bool isWin) {
		// Only stage 1 of levels numbered 15 or lower is reported. When a level is filtered out,
		// the counters are not reset and keep adding up.
		if(stage != 1 || level.LevelNumber > 15)
			return;

		// The tap count goes into the level argument and the drag count into the value argument;
		// details3 is "level_win" or "level_fail".
		AnalyticsController.Instance.Event(AnalyticsDetails1.Custom, AnalyticsDetails2.Event, "level_" + (isWin ? "win" : "fail"), LevelUtils.GetLevelNameForAnalytics(level.Id, 1), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy, TapAmount, DragAmount);

		// Zeroing both counters makes the next reported level count from scratch.
		TapAmount = DragAmount = 0;
	}

    //-----------------------------------------------------------------------
    public static void SendFirstLoginEvent() {
        // Details 2 and 3 are plain strings here, so the controller only lowercases them; the name
        // is the lowercased login channel.
        AnalyticsController.Instance.Event(AnalyticsDetails1.Social, "account_profile", "create_raveid", Social.SocialController.Instance.GetLoginChanel().ToString().ToLower(), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
    }

    //-----------------------------------------------------------------------
	private static string GetNameForQuest(FsmTransition t) {

		FsmObject fsm = t.FsmObject;
		string fsmName = fsm.Name;
		string name;

		// Some machine names map to fixed quest labels. Any other name is just lowercased, so
		// "Windmill" becomes "windmill".
		switch(fsmName) {
			case "John2":
				name = "john";
				break;
			case "Bakery2": 
				name = "bakery";
				break;
			case "PlagueBoiler": 
				name = "plague_flask";
				break;
			case "PlagueHoney": 
				name = "plague_honey";
				break;
			case "Sailor":
				name = "sailor_parts";
				break;
			case "Sailor1": 
				name = "sailor_map";
				break;
			default:
				name = fsmName.ToLower();
				break;
		}

		return name;
	}

	//-----------------------------------------------------------------------
	public static void SendFsmEvent(FsmTransition t) {

		// Any exception while reading the transition or sending is logged and swallowed, so
		// callers never see it.
		try {

		if (t != null) {
			FsmObject fsm = t.FsmObject;
			FsmState stateFrom = t.StateFrom;
			FsmState stateTo = t.StateTo;

			AnalyticsDetails3 action;
			bool isSend = false;

			// Leaving the machine's "Hi" state reports a quest Start, whatever the target state
			// is.
			if (stateFrom == new FsmState(fsm.Name, "Hi")) {
				isSend = true;
				action = AnalyticsDetails3.Start;
			} else {
				// Otherwise Success is sent only when the target equals the finishing state listed
				// for that machine. Names without a case leave isSend false, so nothing is sent.
				action = AnalyticsDetails3.Success;

				switch (fsm.Name) {
					case "BlackSmith":
						isSend = stateTo == new FsmState(FsmStateBlackSmith.HasAnvil);
						break;
					case "Bridge":
						isSend = stateTo == new FsmState(FsmStateBridge.Rebuilded);
						break;
					case "John2":
						isSend = stateTo == new FsmState(FsmStateJohn2.Rebuilded);
						break;
					case "Well":
						isSend = stateTo == new FsmState(FsmStateWell.Rebuilded);
						break;
					case "Army":
						isSend = stateTo == new FsmState(FsmStateArmy.Rebuilded);
						break;
					case "Cannon":
						isSend = stateTo == new FsmState(FsmStateCannon.Disabled);
						break;
					case "Castle":
						isSend = stateTo == new FsmState(FsmStateCastle.Rebuilded);
						break;
					case "Crest":
						isSend = stateTo == new FsmState(FsmStateCrest.Rebuilded);
						break;
					case "Windmill":
						isSend = stateTo == new FsmState(FsmStateWindmill.Rebuilded);
						break;
					case "Bakery2":
						isSend = stateTo == new FsmState(FsmStateBakery2.Rebuilded);
						break;
					case "Orphans":
						isSend = stateTo == new FsmState(FsmStateOrphans.Rebuilded);
						break;
					case "Apiary":
						isSend = stateTo == new FsmState(FsmStateApiary.Rebuilded);
						break;
					case "PlagueBoiler":
						isSend = stateTo == new FsmState(FsmStatePlagueBoiler.Rebuilded);
						break;
					case "PlagueHoney":
						isSend = stateTo == new FsmState(FsmStatePlagueHoney.Rebuilded);
						break;
					case "Port":
						isSend = stateTo == new FsmState(FsmStatePort.Disabled);
						break;
					case "Sailor":
						isSend = stateTo == new FsmState(FsmStateSailor.Rebuilded);
						break;
					case "Sailor1":
						isSend = stateTo == new FsmState(FsmStateSailor1.Sailed);
						break;
				}
			}

			if (isSend) {
				AnalyticsController.Instance.Event(AnalyticsDetails1.Progression, AnalyticsDetails2.Quest, action, GetNameForQuest(t), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
			}
		}

		}
		catch(Exception e)
		{
			Sellevo.Core.Logger.LogError(e);
		}
	}

	// -----------------------------------------------------------------------
	public static void SendCoinOfferEvent(bool isBuy) {
		// Nothing is sent unless OfferDada was filled in before this call.
		if(OfferDada == null)
			return;

		// A purchase sends the chosen tier's key as details3, level 1 and that tier's paired
		// number as value; a refusal sends "null", 0 and 0. The name is the key at index 1, so the
		// list needs at least two entries. Example: with isBuy and SelectTier 2, the event carries
		// OfferDada[2].Key and OfferDada[2].Value.
		AnalyticsController.Instance.Event(AnalyticsDetails1.Economy, AnalyticsDetails2.Context_offer, isBuy ? OfferDada[SelectTier].Key.ToString() : "null", OfferDada[1].Key.ToString(), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy, isBuy ? 1 : 0, isBuy ? OfferDada[SelectTier].Value : 0);

		// Clearing the offer state means that a second call without new data sends nothing.
		OfferDada = null;
		SelectTier = -1;
	}

	//-----------------------------------------------------------------------
	public static void SendBoosterOfferEvent(string key, bool isBuy) {
		// With key "x" and SelectAmount 5, a purchase sends details3 "x_5", name "x_10", level 1
		// and value 5; a refusal sends "null" with level and value 0.
		AnalyticsController.Instance.Event(AnalyticsDetails1.Economy, AnalyticsDetails2.Context_offer, isBuy ? key + "_" + SelectAmount : "null", key + "_10", AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy, isBuy ? 1 : 0, isBuy ? SelectAmount : 0);

		SelectAmount = 0;
	}


	/// <summary>
	/// These are shared state set by other code before the offer and tap/drag events; SelectTier
	/// indexes OfferDada.
	/// </summary>
	public static List<KeyValuePair<int, int>> OfferDada { get; set; }
	public static int SelectTier { get; set; }
	public static int SelectAmount { get; set; }
	public static int TapAmount { get; set; }
	public static int DragAmount { get; set; }

	//-----------------------------------------------------------------------
	public static void SendLoginEvent() {
		AnalyticsController.Instance.Event(AnalyticsDetails1.Social, AnalyticsDetails2.Login, AnalyticsDetails3.None, Social.SocialController.Instance.GetLoginChanel().ToString().ToLower(), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
	}

	//-----------------------------------------------------------------------
	public static void SendLogoutEvent() {
		AnalyticsController.Instance.Event(AnalyticsDetails1.Social, AnalyticsDetails2.Logout, AnalyticsDetails3.None, Social.SocialController.Instance.GetLoginChanel().ToString().ToLower(), AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy);
	}

	public static void SendInAppEventForStarterPack(List<Price> prices) {
		// The controller drops same-named keys from the attached sets before adding these. It
		// skips empty values, so the empty tierid removes that key from the output.
		var prms = new Dictionary<string, string>() { 
			{ AnalyticsEconomySet.itemid.ToString(), "com.example.game.starterpack1" },
			{ AnalyticsEconomySet.sourceid.ToString(), "starter_pack" },
			{ AnalyticsEconomySet.tierid.ToString(), string.Empty },
            { AnalyticsEconomySet.txnid.ToString(), LoadOrderIdFromCache("com.example.game.starterpack1") }
		};
		var sets = GetSetsForEconomyEvents();

		foreach (Price price in prices) {
			
            // The controller clears the custom params after each sent event, so they must be set
            // again for every price.
            AnalyticsController.Instance.SetCustomParamsForSetsForNextEvent(prms);
			// One Collect event is sent per price, with the currency name as details3 and the
			// amount cast to int as value.
			AnalyticsController.Instance.Event(AnalyticsDetails1.Economy, AnalyticsDetails2.Collect, GetCurrencyNameForAnalytics(price.Currency), "starter_pack", sets, 1, (int)price.Amount);
		}

        // The cached order id is deleted only after all prices have been reported.
        DeleteOrderIdFromCache("com.example.game.starterpack1");
	}

	public static void SendInAppEventForCoin(string id, Price price) {
		var prms = new Dictionary<string, string>() { 
			{ AnalyticsEconomySet.itemid.ToString(), id },
			{ AnalyticsEconomySet.sourceid.ToString(), "dlg_shop_item" },
			{ AnalyticsEconomySet.tierid.ToString(), string.Empty },
            { AnalyticsEconomySet.txnid.ToString(), LoadOrderIdFromCache(id) }
		};

		AnalyticsController.Instance.SetCustomParamsForSetsForNextEvent(prms);
		var sets = GetSetsForEconomyEvents();
		
		AnalyticsController.Instance.Event(AnalyticsDetails1.Economy, AnalyticsDetails2.Collect, GetCurrencyNameForAnalytics(price.Currency), "dlg_shop_item", sets, 1, (int)price.Amount);

        DeleteOrderIdFromCache(id);
	}

    public static void SaveOrderIdToCache(string productId, string orderId) {
        var serializeDictionary = Config.UserManager.Instance.GetValue<string>("Analytics/InappOrdersCache", string.Empty);
        var cachedOrders = serializeDictionary.DeserializePlainStringToDictionary("@@", "@@@");

        // Removing the entry first means the stored id is always the latest one saved for this
        // product.
        cachedOrders.Remove(productId);
        cachedOrders.Add(productId, orderId);

        Config.UserManager.Instance.SetValue("Analytics/InappOrdersCache", cachedOrders.SerializeToPlainString("@@", "@@@"));
    }

    public static string LoadOrderIdFromCache(string productId) {
        string orderId = string.Empty;

        var serializeDictionary = Config.UserManager.Instance.GetValue<string>("Analytics/InappOrdersCache", string.Empty);
        var cachedOrders = serializeDictionary.DeserializePlainStringToDictionary("@@", "@@@");
        
        // This removal affects only the local copy; the stored entry is removed by
        // DeleteOrderIdFromCache after the purchase is reported.
        if(cachedOrders.TryGetValue(productId, out orderId)) {
            cachedOrders.Remove(productId);
        }

        return orderId;
    }

    public static void DeleteOrderIdFromCache(string productId) {
        var serializeDictionary = Config.UserManager.Instance.GetValue<string>("Analytics/InappOrdersCache", string.Empty);
        var cachedOrders = serializeDictionary.DeserializePlainStringToDictionary("@@", "@@@");

        // Storage is written back only when the product actually had an entry.
        if (cachedOrders.Remove(productId)) {
            Config.UserManager.Instance.SetValue("Analytics/InappOrdersCache", cachedOrders.SerializeToPlainString("@@", "@@@"));
        }
    }

	public static string GetCurrencyNameForAnalytics(CurrencyType type) {
		string name;

		switch(type) {
			case CurrencyType.Coin:
				name = "hard";
				break;
			case CurrencyType.PgotSaw:
				name = "lightning";
				break;
			default:
				// Other names are lowercased with "special" and "pgot" removed, so PgotCrystal
				// becomes "crystal" and SpecialStone becomes "stone".
				name = type.ToString().ToLower().Replace("special", string.Empty).Replace("pgot", string.Empty);
				break;
		}

		return name;
	}

	public static void SendUpdateResourceEvent(CurrencyType currency, int amount, string analytics) {

		AnalyticsSets sets = GetSetsForEconomyEvents();

		// Starter pack rewards and coins from shop items are skipped here. They use the names
		// under which SendInAppEventForStarterPack and SendInAppEventForCoin report purchases.
		if (analytics == "starter_pack" || (analytics == "dlg_shop_item" && currency == CurrencyType.Coin)) {
        } else {
			// Positive amounts are sent as Collect and zero or negative amounts as Spend, with the
			// absolute amount as value. For example, -30 coins sends Spend, "hard" and value 30.
			AnalyticsController.Instance.Event(AnalyticsDetails1.Economy, amount > 0 ? AnalyticsDetails2.Collect : AnalyticsDetails2.Spend, GetCurrencyNameForAnalytics(currency), analytics, sets, 1, Math.Abs(amount));
		}
	}

	private static AnalyticsSets GetSetsForEconomyEvents() {

		AnalyticsSets sets = AnalyticsSets.Basic | AnalyticsSets.Player | AnalyticsSets.Economy;

		// The Progression set is added only in the Game scene, because the controller reads its
		// values from the game board and missions.
		if (ScenesManager.Instance.CurrentScene == Scenes.Game) {
			sets = sets.Add(AnalyticsSets.Progression);
		}
		
		return sets;
	}
}
