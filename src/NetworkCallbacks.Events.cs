using System;
using System.Collections.Generic;
using Alvario.Modules.Payment;
using JsonWorkaround;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Replies for the events and collect events, the advent calendar, the confetti fountain's
/// treasure chest, the dolphin show, the shop's offers and packs, the first payment bonus, the coin
/// exchange, the payment configuration and the check after a payment.
/// </summary>
public static partial class NetworkCallbacks
{
	/// <summary>
	/// A refusal: the totals it carries are taken over (they undo what the game already took) and
	/// the player is told; too few diamonds open the diamond shop hint. True when refused.
	/// </summary>
	private static bool EventsRefused(JsonObject data)
	{
		if (data == null || !data.ContainsKey("warning"))
		{
			return false;
		}
		UpdateRepeatingData(data, false, false, false);
		if (data.GetString("warning") == "notEnoughCoins")
		{
			Debug.LogWarning("Server refused: notEnoughCoins");
			GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
		}
		else
		{
			ShowWarning(data);
		}
		return true;
	}

	/// <summary>
	/// Structures a reply gave arrive as gifts on the farm, so the gifts are fetched again.
	/// </summary>
	private static void EventsFetchGiftsForStructures(JsonObject data)
	{
		JsonArray structures = data.GetArray("structures");
		if (structures != null && structures.Count > 0)
		{
			NetworkRequests.GetGifts();
		}
	}

	private static List<int> EventsIntList(JsonArray array)
	{
		List<int> values = new List<int>();
		if (array != null)
		{
			for (int i = 0; i < array.Count; i++)
			{
				int? value = array.GetInt(i);
				if (value.HasValue)
				{
					values.Add(value.Value);
				}
			}
		}
		return values;
	}

	#region Advent calendar

	/// <summary>
	/// The running calendars; the first one's doors are asked for.
	/// </summary>
	public static void GetCurrentCalendarsCallback(IJsonResult result)
	{
		JsonArray calendars = result.ToObject().GetArray("calendars");
		if (calendars != null && calendars.Count > 0)
		{
			NetworkRequests.GetCalendarOverview(calendars.GetObject(0).GetInt("id").Value);
		}
	}

	public static void GetCalendarOverviewCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.ContainsKey("warning"))
		{
			// A calendar that ended meanwhile is simply not shown.
			Debug.Log("No calendar: " + data.GetString("warning"));
			return;
		}
		CalendarManager.CalendarData calendar = new CalendarManager.CalendarData
		{
			ID = data.GetInt("id").Value,
			BackgroundPicturePath = data.GetString("background"),
			ForegroundPicturePath = data.GetString("foreground"),
			CurrentDoorID = data.GetInt("currentDoor") ?? 0,
			PremiumOpenCost = data.GetInt("premiumOpenCost") ?? 0,
			Rows = data.GetInt("rows") ?? 1,
			Lines = data.GetInt("lines") ?? 1,
			TimeRemaining = data.GetFloat("timeRemaining") ?? 0f,
			Doors = new List<CalendarManager.CalendarDoorData>()
		};
		foreach (JsonObject door in data.GetArray("doors") ?? new JsonArray())
		{
			calendar.Doors.Add(new CalendarManager.CalendarDoorData
			{
				ID = door.GetInt("id").Value,
				Day = door.GetInt("day") ?? 0,
				Month = door.GetString("month"),
				IsOpen = door.GetBool("open") ?? false,
				Position = new Vector2(door.GetFloat("x") ?? 0f, door.GetFloat("y") ?? 0f),
				Size = door.GetInt("size") ?? 0
			});
		}
		CalendarManager.Initialize(calendar);
	}

	private static CalendarManager.CalendarDoorData EventsCalendarDoor(int doorID)
	{
		CalendarManager.CalendarData calendar = CalendarManager.ActualCalendar;
		return calendar != null && calendar.Doors != null ? calendar.Doors.Find(d => d.ID == doorID) : null;
	}

	/// <summary>
	/// Shows a door's gift on the calendar; its items are already in the reply's item changes.
	/// </summary>
	private static void EventsShowCalendarGift(int doorID, JsonObject gift)
	{
		JsonArray structures = gift != null ? gift.GetArray("structures") : null;
		CalendarManager.FinishReward(doorID,
			gift != null ? gift.GetInt("money") ?? 0 : 0,
			gift != null ? gift.GetInt("coins") ?? 0 : 0,
			gift != null ? gift.GetInt("experience") ?? 0 : 0,
			ReturnItemList(gift != null ? gift.GetArray("items") : null),
			structures != null && structures.Count > 0);
	}

	/// <summary>
	/// An opened door: the door stays open, its items and totals are taken over and its gift is
	/// shown. A refusal gives back the diamonds the calendar already took for an earlier door.
	/// </summary>
	private static void EventsOpenedCalendarDoor(JsonObject data)
	{
		if (EventsRefused(data))
		{
			return;
		}
		int doorID = data.GetInt("door").Value;
		CalendarManager.CalendarDoorData door = EventsCalendarDoor(doorID);
		if (door != null)
		{
			door.IsOpen = true;
		}
		JsonArray changes = data.GetArray("itemChanges");
		if (changes != null)
		{
			AddItems(changes, false, null);
		}
		UpdateRepeatingData(data, true, true, true);
		EventsShowCalendarGift(doorID, data.GetObject("gift"));
	}

	public static void GetTodaysCalendarGiftCallback(IJsonResult result)
	{
		EventsOpenedCalendarDoor(result.ToObject());
	}

	public static void BuyOldCalendarGiftCallback(IJsonResult result)
	{
		EventsOpenedCalendarDoor(result.ToObject());
	}

	/// <summary>
	/// An earlier door: a closed one can be opened for diamonds, an opened one shows again what it
	/// held.
	/// </summary>
	public static void GetOldCalendarContentCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		CalendarManager.CalendarDoorData door = EventsCalendarDoor(data.GetInt("door").Value);
		if (door == null)
		{
			return;
		}
		if (data.ContainsKey("premiumOpenCost"))
		{
			CalendarManager.ActualCalendar.PremiumOpenCost = data.GetInt("premiumOpenCost").Value;
		}
		door.IsOpen = data.GetBool("open") ?? door.IsOpen;
		if (door.IsOpen)
		{
			EventsShowCalendarGift(door.ID, data.GetObject("gift"));
		}
		else
		{
			GameManager.GetGUIElement<GUIAdventCalendarPremiumOpen>().Initialize(door);
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// The running events: collect events with their milestones and friend reward events with
	/// their cards.
	/// </summary>
	public static void GetEventsCallback(IJsonResult result)
	{
		List<EventManager.Event> events = new List<EventManager.Event>();
		foreach (JsonObject entry in result.ToObject().GetArray("events") ?? new JsonArray())
		{
			EventManager.Event e;
			if (entry.GetString("type") == "friendReward")
			{
				List<FriendRewardManager.Reward> rewards = new List<FriendRewardManager.Reward>();
				foreach (JsonObject reward in entry.GetArray("rewards") ?? new JsonArray())
				{
					rewards.Add(new FriendRewardManager.Reward
					{
						ID = reward.GetInt("id").Value,
						ItemID = reward.GetInt("item") ?? 0,
						Amount = reward.GetInt("amount") ?? 0,
						Opened = reward.GetBool("opened") ?? false
					});
				}
				e = new EventManager.FriendRewardEvent
				{
					Points = entry.GetInt("points") ?? 0,
					Rewards = rewards,
					RewardLevels = EventsIntList(entry.GetArray("rewardLevels"))
				};
			}
			else
			{
				List<EventManager.CollectEventMilestone> milestones = new List<EventManager.CollectEventMilestone>();
				foreach (JsonObject milestone in entry.GetArray("milestones") ?? new JsonArray())
				{
					milestones.Add(new EventManager.CollectEventMilestone
					{
						Tier = milestone.GetInt("tier") ?? 0,
						Amount = milestone.GetInt("amount") ?? 0,
						RewardBuildingID = milestone.GetInt("building") ?? 0,
						RewardMoney = milestone.GetInt("money") ?? 0,
						RewardDiamonds = milestone.GetInt("coins") ?? 0,
						RewardItems = ReturnItemList(milestone.GetArray("items"))
					});
				}
				// The overview reads the milestones in order, the highest last.
				milestones.Sort((a, b) => a.Amount.CompareTo(b.Amount));
				e = new EventManager.CollectEvent
				{
					ItemID = entry.GetInt("itemID") ?? 0,
					AmountCollected = entry.GetInt("amountCollected") ?? 0,
					Milestones = milestones
				};
			}
			e.ID = entry.GetInt("id").Value;
			e.Name = entry.GetString("name");
			e.TimeRemaining = entry.GetDouble("timeRemaining") ?? 0.0;
			events.Add(e);
		}
		EventManager.GetEventsCallback(events);
	}

	/// <summary>
	/// Items handed in to a collect event: they leave the stock and the event page shows the new
	/// count.
	/// </summary>
	public static void IncreaseCollectEventCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		JsonArray changes = data.GetArray("itemChanges");
		if (changes != null)
		{
			AddItems(changes, false, null);
		}
		UpdateRepeatingData(data, false, false, false);
		EventManager.SpendCollectEventItemsCallback(data.GetInt("eventID").Value, data.GetInt("amountCollected").Value);
	}

	/// <summary>
	/// An event's rewards: they fly in, the event is gone, and what it gave is loaded again.
	/// </summary>
	public static void GetEventRewardsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		EventsFetchGiftsForStructures(data);
		EventManager.GetEventRewardsCallback(data.GetInt("eventID").Value);
	}

	/// <summary>
	/// A turned card of a friend reward event, or, with no free card left, its diamond price.
	/// </summary>
	public static void TurnEventFriendRewardCardCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		int eventID = data.GetInt("eventID").Value;
		if (data.ContainsKey("eventPoints"))
		{
			EventManager.ChangeFriendRewardEventPoints(eventID, data.GetInt("eventPoints").Value);
		}
		if (!data.ContainsKey("rewardID"))
		{
			FriendRewardManager.ShowOpenForDiamondsPopup(data.GetInt("price").Value);
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		EventManager.TurnFriendRewardEventCardCallback(eventID, data.GetInt("rewardID").Value);
	}

	/// <summary>
	/// The turned cards' rewards of a friend reward event; the event is then over.
	/// </summary>
	public static void AcceptEventFriendRewardsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		EventManager.GetEventRewardsCallback(data.GetInt("eventID").Value);
	}

	#endregion

	#region Confetti fountain

	private static void EventsSetTreasure(JsonObject data)
	{
		ConfettiManager.Instance.SetTreasure(
			data.GetInt("chestID") ?? ConfettiManager.Instance.CurrentChestId,
			data.GetInt("confettiHave") ?? 0,
			data.GetInt("confettiNeed") ?? 0,
			data.GetInt("rewardMoney") ?? 0,
			data.GetInt("rewardPremium") ?? 0,
			data.GetInt("rewardExperience") ?? 0,
			data.GetInt("rewardItem") ?? 0,
			data.GetInt("rewardBuilding") ?? 0);
	}

	/// <summary>
	/// The fountain's next chest: confetti collected and needed, and what it holds.
	/// </summary>
	public static void OnGetTreasureCost(IJsonResult result)
	{
		EventsSetTreasure(result.ToObject());
	}

	/// <summary>
	/// The opened chest plays its animation, after which the totals are taken over; its items fly
	/// in at once and the next chest is set up.
	/// </summary>
	public static void OnOpenChest(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		HandleItemChanges(data);
		ConfettiManager.Instance.OnOpenChest(data);
		EventsSetTreasure(data);
		EventsFetchGiftsForStructures(data);
	}

	#endregion

	#region Dolphin show

	/// <summary>
	/// The dolphin show's state; the building, disabled after a show, takes clicks again.
	/// </summary>
	public static void OnGetDolphinShow(IJsonResult result)
	{
		if (BuildingDolphinShow.Instance != null)
		{
			BuildingDolphinShow.Instance.IsEnabled = true;
		}
		DolphinShowManager.Instance.OnInitialize(result.ToObject());
	}

	public static void OnGetDolphinShowRenovationCost(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		DolphinShowManager.Instance.RenovationItemCosts = ReturnItemList(data.GetArray("items"));
		DolphinShowManager.Instance.RenovationMoney = data.GetInt("renovationMoney") ?? 0;
		DolphinShowManager.Instance.RenovationPremiumCosts = data.GetInt("renovationCoins") ?? 0;
		GameManager.GetGUIElement<GUIExtendDolphinShowArea>().Initialize();
	}

	/// <summary>
	/// The renovation has begun. Short of items or money, the player is offered it for diamonds.
	/// </summary>
	public static void OnBuyDolphinShowRenovation(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.ContainsKey("warning"))
		{
			DolphinShowManager.Instance.RenovationStarted = false;
			string warning = data.GetString("warning");
			if ((warning == "notEnoughItems" || warning == "notEnoughMoney") && (data.GetInt("renovationCoins") ?? 0) > 0)
			{
				UpdateRepeatingData(data, false, false, false);
				DolphinShowManager.Instance.OfferRenovationForPremium(data.GetInt("renovationCoins").Value);
			}
			else
			{
				EventsRefused(data);
			}
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		DolphinShowManager.Instance.RenovationTime = data.GetInt("renovationEnd") ?? 0;
		DolphinShowManager.Instance.OnBoughtRenovation();
	}

	public static void OnGetSkipRenovationPrice(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		DolphinShowManager.Instance.OfferSkipRenovation(data.GetInt("price").Value);
	}

	/// <summary>
	/// The renovation time was skipped: the construction ends now, which asks to finish the
	/// renovation.
	/// </summary>
	public static void OnSkipDolphinRenovationTime(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		DolphinShowManager.Instance.RenovationTime = data.GetInt("renovationEnd") ?? 0;
		BuildingDolphinShow.Instance.EndConstruction();
	}

	/// <summary>
	/// The renovated tank with its first show.
	/// </summary>
	public static void OnFinishedDolphinShowRenovation(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			if (data.ContainsKey("renovationEnd"))
			{
				DolphinShowManager.Instance.RenovationTime = data.GetInt("renovationEnd").Value;
			}
			return;
		}
		DolphinShowManager.Instance.OnInitialize(data);
	}

	/// <summary>
	/// Goods handed to the show (from the stock, or bought for diamonds). The game counted them
	/// already; the server's count is taken over. After a refusal the show is loaded again.
	/// </summary>
	public static void OnDeliver(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			NetworkRequests.GetDolphinShow();
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, false, false, false);
		DolphinShowManager.Instance.OnDelivered(data.GetInt("itemID").Value, data.GetInt("have").Value);
	}

	/// <summary>
	/// One spectator's part of the show's reward.
	/// </summary>
	public static void OnCollectDolphinShowReward(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		UpdateRepeatingData(data, true, true, true);
		DolphinShowManager.DolphinShow show = DolphinShowManager.Instance.CurrentShow;
		if (show != null && data.ContainsKey("rewarded"))
		{
			show.ShowStatus.Rewarded = data.GetInt("rewarded").Value;
		}
	}

	public static void OnGetDolphinShowExtendTimePrice(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		DolphinShowManager.Instance.OnGetExtendPrice(data.GetInt("price").Value, data.GetInt("time").Value);
	}

	public static void OnGetExtendDolphinShowTime(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		DolphinShowManager.Instance.OnExtendTime();
	}

	/// <summary>
	/// The price to fill a good completely: what is missing goes in, from the stock as far as it
	/// reaches, the rest bought.
	/// </summary>
	public static void OnGetCompleteFillShowItemPrice(IJsonResult result)
	{
		EventsOfferFill(result.ToObject());
	}

	public static void OnGetFillForCoinsPrice(IJsonResult result)
	{
		EventsOfferFill(result.ToObject());
	}

	private static void EventsOfferFill(JsonObject data)
	{
		if (EventsRefused(data))
		{
			return;
		}
		DolphinShowManager.Instance.OfferFillForPremium(data.GetInt("itemID").Value, data.GetInt("missing") ?? data.GetInt("amount").Value, data.GetInt("price").Value);
	}

	public static void OnDolphinShowCooldownSkipPrice(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		DolphinShowManager.Instance.OfferSkipCooldown(data.GetInt("price").Value);
	}

	/// <summary>
	/// The cooldown is over: the next show is set up from the reply.
	/// </summary>
	public static void OnDolphinShowCooldownSkip(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		DolphinShowManager.Instance.OnSkipCooldown(data);
	}

	#endregion

	#region Offers and packs

	/// <summary>
	/// The running payment bonuses.
	/// </summary>
	public static void GetSpecialOffersCallback(IJsonResult result)
	{
		List<SpecialOfferManager.PaymentBonus> bonuses = new List<SpecialOfferManager.PaymentBonus>();
		foreach (JsonObject bonus in result.ToObject().GetArray("paymentBonuses") ?? new JsonArray())
		{
			bonuses.Add(new SpecialOfferManager.PaymentBonus
			{
				ContentID = bonus.GetInt("content") ?? 0,
				CoinsPrice = bonus.GetInt("coinsPrice") ?? 0,
				IngameCurrency = bonus.GetInt("ingameCurrency") ?? 0,
				PackageMinimum = bonus.GetInt("packageMinimum") ?? 0,
				ImageUrl = bonus.GetString("image"),
				TimeRemaining = bonus.GetDouble("timeRemaining") ?? 0.0
			});
		}
		SpecialOfferManager.SetPaymentBonus(bonuses);
	}

	/// <summary>
	/// The offer packs; "nextOffer" says when to ask again.
	/// </summary>
	public static void GetPaymentOffersCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		SpecialOfferManager.GetOfferConfig(data.GetArray("offers") ?? new JsonArray());
		if (data.ContainsKey("nextOffer"))
		{
			SpecialOfferManager.Instance.NextSpecialOfferPack = data.GetDouble("nextOffer");
		}
	}

	public static void GetNewPaymentOffersCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.GetObject("offerData") == null)
		{
			SpecialOfferManager.ActualNewPaymentOffer = null;
			GameManager.UpdateSpecialOffersDisplay();
			return;
		}
		SpecialOfferManager.GetNewPaymentOffer(data);
	}

	public static void GetCurrentStructurePackCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.GetObject("offerData") == null)
		{
			SpecialOfferManager.ActualStructurePackOffer = null;
			GameManager.UpdateSpecialOffersDisplay();
			return;
		}
		SpecialOfferManager.GetStructurePackOffer(data);
	}

	/// <summary>
	/// The structure pack bought with diamonds: its items fly in, its structures come as gifts,
	/// and the next pack is asked for.
	/// </summary>
	public static void BuyCurrentStructurePackCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		SpecialOfferManager.ActualStructurePackOffer = null;
		GameManager.UpdateSpecialOffersDisplay();
		GameManager.GetGUIElement<GUIPaymentInfo>().InitializeCurrentStructureOfferPack();
		EventsFetchGiftsForStructures(data);
		NetworkRequests.GetCurrentStructurePack();
	}

	/// <summary>
	/// A payment bonus's structure bought for diamonds; the bonus is used up.
	/// </summary>
	public static void BuySpecialOfferCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (EventsRefused(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		int id = data.GetInt("id").Value;
		if (SpecialOfferManager.ActualPaymentBonuses != null)
		{
			SpecialOfferManager.ActualPaymentBonuses.RemoveAll(b => b.ContentID == id);
		}
		EventsFetchGiftsForStructures(data);
	}

	#endregion

	#region Payments and coin exchange

	/// <summary>
	/// The first payment bonus: the structure the first purchase adds. A player who already paid
	/// loses the first payment button.
	/// </summary>
	public static void OnGetFirstPayment(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.GetString("warning") == "firstPaymentDone")
		{
			GameManager.Player.HasFirstPayment = true;
			GameManager.UpdateSpecialOffersDisplay();
			return;
		}
		if (EventsRefused(data))
		{
			return;
		}
		GameManager.GetGUIElement<GUIFirstPayment>().Initialize(data);
	}

	/// <summary>
	/// The store packages go to the payment module, which then starts again; the money packs are
	/// set up once it is ready. The coin exchange packages come along.
	/// </summary>
	public static void OnGetPaymentConfig(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		List<PaymentItem> items = new List<PaymentItem>();
		foreach (JsonObject entry in data.GetArray("items") ?? new JsonArray())
		{
			ProductType type;
			if (!Enum.TryParse(entry.GetString("type") ?? string.Empty, true, out type))
			{
				type = ProductType.Consumable;
			}
			items.Add(new PaymentItem
			{
				PackageId = entry.GetString("packageId"),
				Type = type,
				Value = entry.GetInt("value") ?? 0,
				BonusValue = entry.GetInt("bonusValue") ?? 0,
				Tier = entry.GetString("tier"),
				IsBonusOffer = entry.GetBool("isBonusOffer") ?? false,
				IngameCurrency = entry.GetInt("ingameCurrency") ?? 0,
				BonusItems = EventsIntList(entry.GetArray("bonusItems"))
			});
		}
		if (data.GetArray("coinPackages") != null)
		{
			CoinConvertManager.LoadPackageConfig(data.GetArray("coinPackages"));
		}
		GameManager.Payment.SetPaymentItems(items);
		GameManager.Payment.OnPaymentInitialized -= CoinConvertManager.SetupOffers;
		GameManager.Payment.OnPaymentInitialized += CoinConvertManager.SetupOffers;
		GameManager.Payment.Initialize();
	}

	/// <summary>
	/// What the server credited for purchases since the last check. Nothing yet: GameManager keeps
	/// asking. Else the waiting ends and the purchase is shown: the directors' package, a money
	/// pack, a payment bonus structure or diamonds (with the starter pack's text for an offer pack).
	/// </summary>
	public static void HandlePaymentCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		JsonArray payments = data.GetArray("payments");
		if (payments == null || payments.Count == 0)
		{
			UpdateRepeatingData(data, false, false, false);
			return;
		}
		GameManager.instance.GameServerUpdateInProgress = false;
		GameManager.GetGUIElement<GUIPaymentLoading>().Close();

		string newOfferPack = PlayerPrefs.GetString("lastPaymentWasNewPaymentOfferPack", string.Empty);
		string offerPack = PlayerPrefs.GetString("lastPaymentWasOfferPack", "no");
		bool boughtNewOfferPack = false;
		bool boughtOfferPack = false;
		int coins = 0;
		int money = 0;
		List<int> structures = new List<int>();
		foreach (JsonObject payment in payments)
		{
			string packageId = payment.GetString("packageId");
			boughtNewOfferPack |= !string.IsNullOrEmpty(newOfferPack) && packageId == newOfferPack;
			boughtOfferPack |= offerPack != "no" && packageId == offerPack;
			coins += payment.GetInt("coins") ?? 0;
			money += payment.GetInt("money") ?? 0;
			structures.AddRange(EventsIntList(payment.GetArray("structures")));
		}
		ShopManager.ShopEntry building = structures.Count > 0 && ShopManager.ShopEntries != null ? ShopManager.ShopEntries.Find(e => e.BuildingID == structures[0]) : null;
		GUIPaymentInfo paymentInfo = GameManager.GetGUIElement<GUIPaymentInfo>();
		if (boughtNewOfferPack)
		{
			PlayerPrefs.DeleteKey("lastPaymentWasNewPaymentOfferPack");
			SpecialOfferManager.ActualNewPaymentOffer = null;
			paymentInfo.InitializeNewPaymentOfferPack();
		}
		else if (money > 0 && coins == 0)
		{
			paymentInfo.InitializeMoneyPurchase(money, building, boughtOfferPack);
		}
		else if (building != null && !boughtOfferPack)
		{
			// Before the new totals are taken over: the popup shows the difference to the player's
			// diamonds.
			SpecialOfferManager.ShowPaymentPopup(building.BuildingID, data.GetInt("coins") ?? GameManager.Player.Coins + coins);
		}
		else
		{
			paymentInfo.Initialize(coins, building, boughtOfferPack);
		}
		if (boughtOfferPack)
		{
			PlayerPrefs.SetString("lastPaymentWasOfferPack", "no");
		}

		GameManager.Player.HasFirstPayment = data.GetBool("hasFirstPayment") ?? true;
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		GameManager.UpdateSpecialOffersDisplay();
		if (structures.Count > 0)
		{
			NetworkRequests.GetGifts();
		}
		if (boughtOfferPack)
		{
			NetworkRequests.GetPaymentOffers();
		}
		if (boughtNewOfferPack)
		{
			NetworkRequests.GetNewPaymentOffers(false);
		}
		// A big enough diamond pack uses up the running payment bonus.
		NetworkRequests.GetSpecialOffers();
	}

	/// <summary>
	/// Money per diamond and the exchange packages; the money shop opens.
	/// </summary>
	public static void GetPremiumExchangeRateCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.GetArray("packages") != null)
		{
			CoinConvertManager.LoadPackageConfig(data.GetArray("packages"));
		}
		CoinConvertManager.InitializeCallback(data.GetInt("premium").Value, data.GetInt("money").Value);
	}

	public static void ConvertPremiumToMoneyCallback(IJsonResult result)
	{
		EventsConvertedPremium(result.ToObject());
	}

	public static void ConvertPremiumPackageToMoneyCallback(IJsonResult result)
	{
		EventsConvertedPremium(result.ToObject());
	}

	/// <summary>
	/// Diamonds exchanged for money: the money flies in and the new totals are taken over.
	/// </summary>
	private static void EventsConvertedPremium(JsonObject data)
	{
		if (EventsRefused(data))
		{
			return;
		}
		int exchanged = data.GetInt("exchangedMoney") ?? 0;
		if (exchanged > 0)
		{
			GameManager.AddMoney(exchanged, null);
		}
		UpdateRepeatingData(data, false, false, false);
		CoinConvertManager.ConvertPremiumCallback();
	}

	#endregion
}
