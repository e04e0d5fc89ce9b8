using System;
using System.Collections.Generic;
using JsonWorkaround;
using UnityEngine;

/// <summary>
/// The customers' replies: the trading post's orders and trucks, the wholesale customer, the
/// park's circus and confetti visitors, the trader, the tasks and story quests, and the pets with
/// their wildlife quests. Times in the replies are seconds from now.
/// </summary>
public static partial class NetworkCallbacks
{
	#region Trading post

	/// <summary>
	/// The order board: "customers" as [{"id", "avatar", "items", "money", "duration", "skipCost"}]
	/// and the price of the next slot as "slotCost".
	/// </summary>
	public static void GetCustomersCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		CustomersApplyQuests(data);
	}

	/// <summary>
	/// An order loaded on a truck: its items leave the stock, the truck drives off and the slot
	/// waits for its next customer.
	/// </summary>
	public static void ServeCustomerCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		CustomersApplyTrucks(data);
		CustomersApplyQuests(data);
	}

	public static void DismissCustomerCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		CustomersApplyQuests(data);
	}

	public static void SkipCustomerCooldownCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		CustomersApplyQuests(data);
	}

	public static void BuyCustomerSlotCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		CustomersApplyQuests(data);
	}

	/// <summary>
	/// The trucks: "trucks" as [{"id", "money", "transitDuration", "leasingDuration"}] and the
	/// whole transit time as "transitTime".
	/// </summary>
	public static void GetTrucksCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		CustomersApplyTrucks(data);
	}

	/// <summary>
	/// The leasing offers: "leasingTypes" as [{"id", "truckID", "duration", "cost", "discount"}].
	/// </summary>
	public static void GetTruckRentPricesCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<TradingManager.LeasingType> leasingTypes = new List<TradingManager.LeasingType>();
		foreach (JsonObject entry in data.GetArray("leasingTypes") ?? new JsonArray())
		{
			leasingTypes.Add(new TradingManager.LeasingType
			{
				ID = entry.GetInt("id").Value,
				TruckID = entry.GetInt("truckID").Value,
				Duration = entry.GetInt("duration") ?? 0,
				Cost = entry.GetInt("cost") ?? 0,
				Discount = entry.GetInt("discount") ?? 0
			});
		}
		TradingManager.SetLeasingTypes(leasingTypes);
	}

	public static void RentTruckCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		CustomersApplyTrucks(data);
	}

	/// <summary>
	/// The money of the trucks back at the post goes to the player; the trucks are empty again.
	/// </summary>
	public static void GetTruckMoneyCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, true, true, true);
		CustomersApplyTrucks(data);
	}

	public static void SkipTruckTravelTimeCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		CustomersApplyTrucks(data);
		TradingManager.AccelerateTruckCallback();
	}

	private static void CustomersApplyQuests(JsonObject data)
	{
		if (data.ContainsKey("slotCost"))
		{
			TradingManager.SetSlotCostCallback(data.GetInt("slotCost").Value);
		}
		List<TradingManager.Customer> customers = new List<TradingManager.Customer>();
		foreach (JsonObject entry in data.GetArray("customers") ?? new JsonArray())
		{
			customers.Add(new TradingManager.Customer
			{
				ID = entry.GetInt("id").Value,
				Avatar = entry.GetInt("avatar") ?? 0,
				Items = ReturnItemList(entry.GetArray("items")),
				Money = entry.GetInt("money") ?? 0,
				Duration = entry.GetFloat("duration") ?? 0f,
				SkipCost = entry.GetInt("skipCost")
			});
		}
		TradingManager.SetQuestsCallback(customers);
	}

	private static void CustomersApplyTrucks(JsonObject data)
	{
		if (data.ContainsKey("transitTime"))
		{
			TradingManager.FullTruckTransitTime = data.GetFloat("transitTime").Value;
		}
		List<TradingManager.Truck> trucks = new List<TradingManager.Truck>();
		foreach (JsonObject entry in data.GetArray("trucks") ?? new JsonArray())
		{
			trucks.Add(new TradingManager.Truck
			{
				ID = entry.GetInt("id").Value,
				Money = entry.GetInt("money") ?? 0,
				TransitDuration = entry.GetFloat("transitDuration") ?? 0f,
				LeasingDuration = entry.GetFloat("leasingDuration") ?? -1f
			});
		}
		TradingManager.SetTruckDataCallback(trucks);
	}

	#endregion

	#region Wholesale customer

	/// <summary>
	/// The wholesale customer: "items", "reward", "startTime" (till it comes), "endTime" (till it
	/// leaves), "exchangeRatio", and the extension's "extendCustomerTime" and
	/// "extendCustomerPrice".
	/// </summary>
	public static void GetWholesaleCustomerCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		CustomersApplyWholesale(data);
	}

	/// <summary>
	/// The order delivered: the ship leaves with the cargo and the next customer is announced.
	/// </summary>
	public static void ServeWholesaleCustomerCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		WholesaleCustomerManager.ServeCustomerCallback();
		CustomersApplyWholesale(data);
	}

	public static void DismissWholesaleCustomerCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		WholesaleCustomerManager.DismissCustomerCallback();
		CustomersApplyWholesale(data);
	}

	public static void GetSkipWholesaleCustomerCooldownPriceCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		WholesaleCustomerManager.OpenSkipCustomerCooldownWindowCallback(data.GetInt("price").Value);
	}

	/// <summary>
	/// The customer comes at once: the new times, then the ship sails in.
	/// </summary>
	public static void SkipWholesaleCustomerCooldownCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		CustomersApplyWholesale(data);
		WholesaleCustomerManager.SkipCustomerCooldownCallback();
	}

	public static void OnExtendWholesaleTime(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		WholesaleCustomerManager.ExtendedTimeCallback(data.GetFloat("endTime").Value);
	}

	private static void CustomersApplyWholesale(JsonObject data)
	{
		WholesaleCustomerManager.LoadConfig(data);
		WholesaleCustomerManager.Initialize(
			ReturnItemList(data.GetArray("items")),
			data.GetInt("reward") ?? 0,
			data.GetFloat("startTime") ?? 0f,
			data.GetFloat("endTime") ?? -1f,
			data.GetFloat("exchangeRatio") ?? 0f);
	}

	#endregion

	#region Park visitors

	/// <summary>
	/// The visitors who want something: "customers" as [{"id", "model", "item": {"item",
	/// "amount"}}], and "nextCustomerIn" seconds till the next one. The first list places them in
	/// the park; later ones walk in.
	/// </summary>
	public static void GetCircusCustomersCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		foreach (JsonObject entry in data.GetArray("customers") ?? new JsonArray())
		{
			VisitorManager.AddCharacterWithNeed(CustomersItem(entry.GetObject("item")), CustomersItem(entry.GetObject("topping")), entry.GetInt("id").Value, entry.GetInt("model") ?? 0);
		}
		VisitorManager.Initialized = true;
		if (data.ContainsKey("nextCustomerIn"))
		{
			VisitorManager.SetupFetchVisitorTimer(Mathf.Max(1, Mathf.CeilToInt(data.GetFloat("nextCustomerIn").Value)));
		}
	}

	/// <summary>
	/// A served visitor pays and walks away. Without the item the refusal names the coins
	/// ("price") for serving at once, and that offer opens.
	/// </summary>
	public static void ServeCircusCustomersCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.ContainsKey("warning") && data.ContainsKey("price") && data.ContainsKey("customerID"))
		{
			VisitorManager.OpenInstantServePopup(data.GetInt("customerID").Value, data.GetInt("price").Value);
			return;
		}
		CustomersServedVisitor(data);
	}

	public static void ServeCircusCustomersWithPremiumCallback(IJsonResult result)
	{
		CustomersServedVisitor(result.ToObject());
	}

	/// <summary>
	/// The confetti visitors: "visitors" as [{"id", "model"}] and "nextVisitorIn" seconds.
	/// </summary>
	public static void GetConfettiCustomersCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		foreach (JsonObject entry in data.GetArray("visitors") ?? new JsonArray())
		{
			VisitorManager.AddConfettiCharacter(entry.GetInt("id").Value, entry.GetInt("model") ?? 0);
		}
		if (data.ContainsKey("nextVisitorIn"))
		{
			VisitorManager.SetupFetchConfettiVisitorTimer(Mathf.Max(1, Mathf.CeilToInt(data.GetFloat("nextVisitorIn").Value)));
		}
	}

	/// <summary>
	/// The visitor's "confetti" flies to the fountain, which now holds "confettiHave".
	/// </summary>
	public static void ClickConfettiVisitorCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		VisitorManager.ActivateConfettiPinCallback(data.GetInt("id").Value, data.GetInt("confetti") ?? 0);
		if (data.ContainsKey("confettiHave"))
		{
			ConfettiManager.Instance.ConfettiHave = data.GetInt("confettiHave").Value;
		}
	}

	private static void CustomersServedVisitor(JsonObject data)
	{
		if (ShowWarning(data))
		{
			return;
		}
		HandleItemChanges(data);
		VisitorManager.ActivatePinCallback(data.GetInt("customerID").Value, data.GetInt("money") ?? 0, data.GetInt("coins") ?? 0);
		UpdateRepeatingData(data, true, true, true);
	}

	/// <summary>
	/// One {"item", "amount"} as an item of the catalogue; null when there is none.
	/// </summary>
	private static ProductionManager.Item CustomersItem(JsonObject entry)
	{
		return entry == null ? null : ReturnItemList(new JsonArray { entry })[0];
	}

	#endregion

	#region Trader

	/// <summary>
	/// The trader: its level ("traderLevel"), its goods ("traderItems" as [{"id", "category",
	/// "money", "coins", "amountMin", "amountMax"}]) and the open order ("trading"), if any.
	/// </summary>
	public static void TraderGetTradingsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		TradingManager.SetTraderLevel(data.GetInt("traderLevel"));
		JsonArray traderItems = data.GetArray("traderItems");
		if (traderItems != null)
		{
			List<TradingManager.TraderConfigItem> configItems = new List<TradingManager.TraderConfigItem>();
			foreach (JsonObject entry in traderItems)
			{
				configItems.Add(new TradingManager.TraderConfigItem
				{
					ID = entry.GetInt("id").Value,
					Category = entry.GetString("category") ?? string.Empty,
					Money = entry.GetInt("money") ?? 0,
					Coins = entry.GetInt("coins") ?? 0,
					AmountMin = entry.GetInt("amountMin") ?? 1,
					AmountMax = entry.GetInt("amountMax") ?? 1
				});
			}
			TradingManager.TraderConfigItems = configItems;
		}
		TradingManager.GetCurrentTradingsCalback(CustomersTrading(data.GetObject("trading")));
	}

	/// <summary>
	/// An order placed: the new totals and the "trading". Too little money opens the currency
	/// exchange, too few coins the shop for them.
	/// </summary>
	public static void TraderBuyItemsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		string warning = data.GetString("warning");
		if (warning == "notEnoughMoney")
		{
			TradingManager.BuyItemsCallback(false, 0, 0, null);
			return;
		}
		if (warning == "notEnoughCoins")
		{
			GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
			return;
		}
		if (ShowWarning(data))
		{
			return;
		}
		TradingManager.BuyItemsCallback(data.GetBool("success") ?? true, data.GetInt("money") ?? GameManager.Player.Money, data.GetInt("coins") ?? GameManager.Player.Coins, CustomersTrading(data.GetObject("trading")));
	}

	public static void TraderGetSkipPriceCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		TradingManager.GetSkipWaitingTimeCallback(data.GetInt("price").Value);
	}

	/// <summary>
	/// The order delivered at once: its items go to the stock and fly there from the trader.
	/// </summary>
	public static void TraderSkipWaitingTimeCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		CustomersStoreDelivery(data);
		TradingManager.SkipWaitingTimeCallback(data.GetInt("money") ?? GameManager.Player.Money, data.GetInt("coins") ?? GameManager.Player.Coins, CustomersTrading(data.GetObject("trading")));
	}

	public static void TraderReceiveItemsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		CustomersStoreDelivery(data);
		TradingManager.ReceiveItemscallback(CustomersTrading(data.GetObject("trading")));
	}

	/// <summary>
	/// The delivered items go to the stock; the trader's callbacks fly the icons themselves.
	/// </summary>
	private static void CustomersStoreDelivery(JsonObject data)
	{
		JsonArray changes = data.GetArray("itemChanges");
		if (changes != null)
		{
			AddItems(changes, false, null);
		}
	}

	/// <summary>
	/// A {"id", "duration", "endTimeStamp", "secondsLeft", "received", "items"} order; null when
	/// there is none.
	/// </summary>
	private static TradingManager.Trading CustomersTrading(JsonObject entry)
	{
		if (entry == null)
		{
			return null;
		}
		TradingManager.Trading trading = new TradingManager.Trading
		{
			ID = entry.GetInt("id").Value,
			Duration = entry.GetInt("duration") ?? 0,
			EndTimeStamp = entry.GetInt("endTimeStamp") ?? 0,
			SecondsLeft = entry.GetFloat("secondsLeft") ?? 0f,
			Received = entry.GetBool("received") ?? false,
			Items = new List<TradingManager.TradingItem>()
		};
		foreach (JsonObject item in entry.GetArray("items") ?? new JsonArray())
		{
			trading.Items.Add(new TradingManager.TradingItem
			{
				ItemID = item.GetInt("item").Value,
				Amount = item.GetInt("amount") ?? 0,
				TradingID = trading.ID
			});
		}
		return trading;
	}

	#endregion

	#region Tasks and story quests

	/// <summary>
	/// The characters' tasks: "tasks" as [{"id", "characterID", "type", "targetID", "goalAmount",
	/// "currentAmount", "rewardID", "rewardAmount", "startTime", "isTutorial"}].
	/// </summary>
	public static void GetCurrentTaskCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		TaskManager.SetNewTasks(CustomersTasks(data), true, false, false);
	}

	/// <summary>
	/// A finished task: its reward (and the items a produce task takes), then the new task list.
	/// </summary>
	public static void FinishTaskCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		TaskManager.FinishTaskCallback(CustomersTasks(data));
	}

	public static void GetTaskTimerCostCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		TaskManager.InitializeSkipCooldownMenuCallback(data.GetInt("cost").Value);
	}

	public static void SkipTaskTimerCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		TaskManager.SkipTaskCooldownCallback(CustomersTasks(data));
	}

	public static void CancelTaskCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		TaskManager.CancelTaskCallback(CustomersTasks(data));
	}

	/// <summary>
	/// The story quests: "quests" as [{"id", "questID", "finished", "rewarded", "elements":
	/// [{"id", "type", "amountNeeded", "amountHave"}], "rewardItems", "rewardMoney",
	/// "rewardDiamonds", "rewardExp"}].
	/// </summary>
	public static void GetStoryQuestOverviewCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<StoryQuestManager.StoryQuest> storyQuests = new List<StoryQuestManager.StoryQuest>();
		foreach (JsonObject entry in data.GetArray("quests") ?? new JsonArray())
		{
			StoryQuestManager.StoryQuest storyQuest = new StoryQuestManager.StoryQuest
			{
				ID = entry.GetInt("id").Value,
				QuestID = entry.GetInt("questID").Value,
				Finished = entry.GetBool("finished") ?? false,
				Rewarded = entry.GetBool("rewarded") ?? false,
				Elements = new List<StoryQuestManager.StoryQuestElement>(),
				RewardItems = ReturnItemList(entry.GetArray("rewardItems")),
				RewardMoney = entry.GetInt("rewardMoney") ?? 0,
				RewardDiamonds = entry.GetInt("rewardDiamonds") ?? 0,
				RewardExp = entry.GetInt("rewardExp") ?? 0
			};
			foreach (JsonObject element in entry.GetArray("elements") ?? new JsonArray())
			{
				storyQuest.Elements.Add(new StoryQuestManager.StoryQuestElement
				{
					ID = element.GetInt("id").Value,
					Type = (StoryQuestManager.StoryQuestElementType)Enum.Parse(typeof(StoryQuestManager.StoryQuestElementType), element.GetString("type"), true),
					AmountNeeded = element.GetInt("amountNeeded") ?? 0,
					AmountHave = element.GetInt("amountHave") ?? 0
				});
			}
			storyQuests.Add(storyQuest);
		}
		StoryQuestManager.InitializeCallback(storyQuests);
	}

	/// <summary>
	/// A story quest's reward, for the quest named by its "questID".
	/// </summary>
	public static void GetStoryQuestRewardCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		StoryQuestManager.GetRewardCallback(data.GetInt("questID").Value);
	}

	private static List<TaskManager.Task> CustomersTasks(JsonObject data)
	{
		List<TaskManager.Task> tasks = new List<TaskManager.Task>();
		foreach (JsonObject entry in data.GetArray("tasks") ?? new JsonArray())
		{
			tasks.Add(new TaskManager.Task
			{
				ID = entry.GetInt("id").Value,
				CharacterID = entry.GetInt("characterID") ?? 0,
				Type = (TaskManager.TaskType)Enum.Parse(typeof(TaskManager.TaskType), entry.GetString("type"), true),
				TargetID = entry.GetInt("targetID") ?? 0,
				GoalAmount = entry.GetInt("goalAmount") ?? 0,
				CurrentAmount = entry.GetInt("currentAmount") ?? 0,
				RewardID = entry.GetInt("rewardID") ?? 0,
				RewardAmount = entry.GetInt("rewardAmount") ?? 0,
				StartTime = entry.GetFloat("startTime") ?? 0f,
				IsTutorial = entry.GetBool("isTutorial") ?? false
			});
		}
		return tasks;
	}

	#endregion

	#region Pets and wildlife quests

	/// <summary>
	/// The pets ("pets" as [{"id", "type", "lookType", "name", "sleepTime", "lastPayout"}]), the
	/// pet kinds ("config" as [{"type", "moneyAmount", "moneyInterval", "renameCost"}]) and the
	/// totals with what the pets dug up.
	/// </summary>
	public static void GetPetStatusCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		JsonArray config = data.GetArray("config");
		if (config != null)
		{
			List<WildlifeQuestManager.PetTypeConfig> petConfig = new List<WildlifeQuestManager.PetTypeConfig>();
			foreach (JsonObject entry in config)
			{
				petConfig.Add(new WildlifeQuestManager.PetTypeConfig
				{
					PetType = CustomersPetType(entry.GetString("type")),
					MoneyAmount = entry.GetInt("moneyAmount") ?? 0,
					MoneyInterval = entry.GetInt("moneyInterval") ?? 0,
					RenameCost = entry.GetInt("renameCost") ?? 0
				});
			}
			WildlifeQuestManager.InitializePetTypeConfig(petConfig);
		}
		List<WildlifeQuestManager.Pet> pets = new List<WildlifeQuestManager.Pet>();
		foreach (JsonObject entry in data.GetArray("pets") ?? new JsonArray())
		{
			pets.Add(CustomersPet(entry));
		}
		WildlifeQuestManager.InitializePets(pets);
	}

	public static void WakeUpPetCatCallback(IJsonResult result)
	{
		CustomersWokenPet(result.ToObject());
	}

	public static void WakeUpPetDogCallback(IJsonResult result)
	{
		CustomersWokenPet(result.ToObject());
	}

	public static void RenamePetCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		WildlifeQuestManager.RenamePetCallback(CustomersPetType(data.GetString("type")), data.GetInt("petID").Value, data.GetString("name"));
	}

	/// <summary>
	/// The wildlife quest ("quest": {"type", "startTime", "isRunning", "isFinished"}); a running
	/// one carries its reward and its animal is placed.
	/// </summary>
	public static void GetWildlifeQuestCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		JsonObject quest = data.GetObject("quest");
		if (quest != null)
		{
			CustomersApplyWildlifeQuest(quest);
		}
	}

	/// <summary>
	/// The animal has come: "isMoneyReward", "reward", "lookType" and "keepCost".
	/// </summary>
	public static void StartPetWildlifeQuestCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		WildlifeQuestManager.StartWildlifeQuestCallback(data.GetBool("isMoneyReward") ?? false, data.GetInt("reward") ?? 0, data.GetInt("lookType") ?? 0, data.GetInt("keepCost") ?? 0);
	}

	public static void FinishCatWildlifeQuestCallback(IJsonResult result)
	{
		CustomersFinishedWildlifeQuest(result.ToObject());
	}

	public static void FinishDogWildlifeQuestCallback(IJsonResult result)
	{
		CustomersFinishedWildlifeQuest(result.ToObject());
	}

	/// <summary>
	/// The quest's end: the reward or the new "pet", then the next "quest", which clears the
	/// quest's animal.
	/// </summary>
	private static void CustomersFinishedWildlifeQuest(JsonObject data)
	{
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, true, true, true);
		JsonObject pet = data.GetObject("pet");
		if (pet != null)
		{
			WildlifeQuestManager.UpdatePet(CustomersPet(pet));
		}
		JsonObject quest = data.GetObject("quest");
		if (quest != null)
		{
			CustomersApplyWildlifeQuest(quest);
		}
	}

	private static void CustomersWokenPet(JsonObject data)
	{
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		WildlifeQuestManager.UpdatePet(CustomersPet(data.GetObject("pet")));
	}

	private static void CustomersApplyWildlifeQuest(JsonObject entry)
	{
		WildlifeQuestManager.WildlifeQuest quest = new WildlifeQuestManager.WildlifeQuest
		{
			Type = CustomersPetType(entry.GetString("type")),
			StartTime = entry.GetFloat("startTime") ?? 0f,
			IsRunning = entry.GetBool("isRunning") ?? false,
			IsFinished = entry.GetBool("isFinished") ?? false
		};
		WildlifeQuestManager.InitializeWildlifeQuest(quest);
		if (quest.IsRunning)
		{
			WildlifeQuestManager.StartWildlifeQuestCallback(entry.GetBool("isMoneyReward") ?? false, entry.GetInt("reward") ?? 0, entry.GetInt("lookType") ?? 0, entry.GetInt("keepCost") ?? 0);
		}
	}

	private static WildlifeQuestManager.Pet CustomersPet(JsonObject entry)
	{
		return new WildlifeQuestManager.Pet
		{
			ID = entry.GetInt("id").Value,
			PetType = CustomersPetType(entry.GetString("type")),
			LookType = entry.GetInt("lookType") ?? 0,
			Name = entry.GetString("name") ?? string.Empty,
			SleepTime = entry.GetFloat("sleepTime") ?? 0f,
			LastPayoutTime = entry.GetFloat("lastPayout") ?? 0f
		};
	}

	/// <summary>
	/// A pet kind as the server names it ("cat", "dog").
	/// </summary>
	private static WildlifeQuestManager.WildlifeQuestType CustomersPetType(string type)
	{
		return (WildlifeQuestManager.WildlifeQuestType)Enum.Parse(typeof(WildlifeQuestManager.WildlifeQuestType), type, true);
	}

	#endregion
}
