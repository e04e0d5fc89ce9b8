using System.Collections.Generic;
using JsonWorkaround;
using UnityEngine;

/// <summary>
/// Applies the server's replies to the managers that asked. Each XCallback is handed to
/// NetworkManager.AddRequest by NetworkRequests and receives the reply's data. The areas of the
/// game each keep their callbacks in a NetworkCallbacks.Area.cs file; this file holds the login
/// and the helpers every area uses.
/// Replies share these keys: the new totals "money", "coins", "points" (experience), "level",
/// "expCurrentLevel", "expNextLevel" and "visitors"; "itemChanges" as [{"item": id, "amount":
/// change}]; "unlocks" as [{"id", "name", "type"}] with "levelupItems", "levelupMoney" and
/// "levelupCoins" when the player reached a new level; and "warning" when the server refused.
/// </summary>
public static partial class NetworkCallbacks
{
	/// <summary>
	/// The totals a reply carries: money, coins, visitors, experience (with levelUpProgress),
	/// the new level (with level) and the level-up window (with popUpdates).
	/// </summary>
	public static void UpdateRepeatingData(JsonObject data, bool levelUpProgress, bool level, bool popUpdates)
	{
		if (data == null || GameManager.Player == null)
		{
			return;
		}
		if (data.ContainsKey("money"))
		{
			GameManager.SetMoney(data.GetInt("money").Value);
		}
		if (data.ContainsKey("coins"))
		{
			GameManager.SetCoins(data.GetInt("coins").Value);
		}
		if (data.ContainsKey("visitors"))
		{
			GameManager.SetVisitor(data.GetInt("visitors").Value);
		}
		if (levelUpProgress && data.ContainsKey("points"))
		{
			if (level)
			{
				SetExperience(data);
			}
			else
			{
				GameManager.SetExperience(data.GetInt("points").Value, data.GetInt("uniqueID"));
			}
		}
		if (popUpdates && data.ContainsKey("unlocks"))
		{
			UnlockItems(data);
		}
	}

	/// <summary>
	/// The experience total with the level and its bounds; values the reply leaves out stay as
	/// they are. The flying points start at the building named by "uniqueID".
	/// </summary>
	public static void SetExperience(JsonObject data)
	{
		GameManager.PlayerData player = GameManager.Player;
		GameManager.SetExperience(
			data.GetInt("points") ?? player.Experience,
			data.GetInt("level") ?? player.Level,
			data.GetInt("expCurrentLevel") ?? player.ExperienceCurrentLevel,
			data.GetInt("expNextLevel") ?? player.ExperienceNextLevel,
			data.GetInt("uniqueID"));
	}

	/// <summary>
	/// A new level: what it unlocks and rewards goes to the level-up window.
	/// </summary>
	public static void UnlockItems(JsonObject data)
	{
		List<LevelupManager.LevelupInfo> infos = new List<LevelupManager.LevelupInfo>();
		JsonArray unlocks = data.GetArray("unlocks") ?? new JsonArray();
		foreach (JsonObject unlock in unlocks)
		{
			infos.Add(new LevelupManager.LevelupInfo
			{
				ID = unlock.GetInt("id") ?? 0,
				Name = unlock.GetString("name"),
				Type = unlock.GetInt("type") ?? 0
			});
		}
		LevelupManager.Initialize(infos, ReturnItemList(data.GetArray("levelupItems")), data.GetInt("levelupMoney") ?? 0, data.GetInt("levelupCoins") ?? 0);
	}

	/// <summary>
	/// The "itemChanges" of a reply, flying from the building named by "uniqueID" if there is one.
	/// </summary>
	public static void HandleItemChanges(JsonObject data)
	{
		JsonArray changes = data.GetArray("itemChanges");
		if (changes != null)
		{
			int? buildingID = data.GetInt("uniqueID");
			AddItems(changes, true, buildingID.HasValue ? BuildingManager.GetBuilding(buildingID.Value) : null);
		}
	}

	/// <summary>
	/// Adds each {"item", "amount"} change to the stock; with fly the gains fly from the building
	/// (or the last selected object) to their storage.
	/// </summary>
	public static void AddItems(JsonArray changes, bool fly, Building building)
	{
		foreach (JsonObject change in changes)
		{
			int itemID = change.GetInt("item").Value;
			int amount = change.GetInt("amount").Value;
			if (fly)
			{
				ProductionManager.AddItemAmount(itemID, amount, building);
			}
			else
			{
				ProductionManager.SetItemAmount(itemID, ProductionManager.GetItemAmount(itemID) + amount);
			}
		}
	}

	/// <summary>
	/// Items of the catalogue with the amounts of a [{"item", "amount"}] list; an unknown item id
	/// keeps only its id and amount.
	/// </summary>
	public static List<ProductionManager.Item> ReturnItemList(JsonArray array)
	{
		List<ProductionManager.Item> items = new List<ProductionManager.Item>();
		if (array == null)
		{
			return items;
		}
		foreach (JsonObject entry in array)
		{
			int itemID = entry.GetInt("item").Value;
			ProductionManager.Item known = ProductionManager.Items != null ? ProductionManager.Items.Find(i => i.ID == itemID) : null;
			ProductionManager.Item item = known != null ? known.ReturnCopy() : new ProductionManager.Item { ID = itemID };
			item.Amount = entry.GetInt("amount") ?? 0;
			items.Add(item);
		}
		return items;
	}

	/// <summary>
	/// Shows a refusal from the server, if the reply has one; true when it had.
	/// </summary>
	private static bool ShowWarning(JsonObject data)
	{
		if (data == null || !data.ContainsKey("warning"))
		{
			return false;
		}
		Debug.LogWarning("Server refused: " + data.GetString("warning"));
		PopupManager.NewPopup(TranslationManager.GetTranslation("warning_" + data.GetString("warning")), TranslationManager.GetTranslation("Okay"));
		return true;
	}

	/// <summary>
	/// A device login: the session id starts the game.
	/// </summary>
	public static void LoginCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		GameManager.LoginCallback(data.GetString("ssid") ?? string.Empty, false);
	}

	/// <summary>
	/// A login with name and password; wrong ones give no session and the account screen opens
	/// again.
	/// </summary>
	public static void LoginDifferentDeviceCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		GameManager.LoginCallback(data.GetString("ssid") ?? string.Empty, true);
	}

	public static void GetTranslationCallback(IJsonResult result)
	{
		TranslationManager.Initialize(result.ToObject());
	}

	/// <summary>
	/// The player's own data and the item catalogue, which the replies after it already rely on
	/// (a reply without it has the catalogue asked for). The rest of the configuration the game
	/// needs is requested from here, so loading waits for it.
	/// </summary>
	public static void InitializeGameCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		ApplyPlayer(data.GetObject("player"));
		if (data.ContainsKey("items"))
		{
			GetConfigCallback(result);
		}
		else
		{
			NetworkRequests.GetConfig();
		}
		NetworkRequests.GetProductionRecipes();
		NetworkRequests.GetDecorationConfig();
		NetworkRequests.GetObstaclePrice();
	}

	/// <summary>
	/// The player's data from a reply's "player" object.
	/// </summary>
	private static void ApplyPlayer(JsonObject player)
	{
		if (player == null)
		{
			return;
		}
		GameManager.PlayerData playerData = new GameManager.PlayerData
		{
			ID = player.GetInt("id").Value,
			Name = player.GetString("name"),
			Money = player.GetInt("money") ?? 0,
			Coins = player.GetInt("coins") ?? 0,
			Experience = player.GetInt("points") ?? 0,
			ExperienceCurrentLevel = player.GetInt("expCurrentLevel") ?? 0,
			ExperienceNextLevel = player.GetInt("expNextLevel") ?? 0,
			Avatar = player.GetInt("avatar") ?? 0,
			HasFirstPayment = player.GetBool("hasFirstPayment") ?? false,
			CircusVisitorCount = player.GetInt("visitors") ?? 0
		};
		playerData.Level = player.GetInt("level") ?? 1;
		GameManager.UpdatePlayerData(playerData);
	}

	/// <summary>
	/// The player's status: the data that changes while playing, and the news running now,
	/// which the news manager shows when they are due.
	/// </summary>
	public static void GetUserStatusUpdateCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (GameManager.Player == null)
		{
			ApplyPlayer(data.GetObject("player"));
		}
		else
		{
			UpdateRepeatingData(data.GetObject("player") ?? data, true, true, false);
		}
		JsonArray news = data.GetArray("news");
		for (int i = 0; news != null && i < news.Count; i++)
		{
			NewsManager.CheckNewsForID(news.GetInt(i).Value);
		}
	}

	public static void RefreshLoginTimerCallback(IJsonResult result)
	{
		UpdateRepeatingData(result.ToObject(), false, false, false);
	}

	/// <summary>
	/// The results of a batch, in the order the calls were sent: each carries the totals.
	/// </summary>
	public static void SendBatchedRequestsCallback(IJsonResult result)
	{
		JsonArray results = result.ToArray() ?? result.ToObject().GetArray("results") ?? new JsonArray();
		foreach (JsonObject entry in results)
		{
			// Production actions were already shown on the client; their results replace the
			// stand-in productions instead of being added again.
			if (ProductionBatchResult(entry))
			{
				continue;
			}
			if (!ShowWarning(entry))
			{
				HandleItemChanges(entry);
				UpdateRepeatingData(entry, true, true, true);
			}
		}
	}

	public static void LogErrorCallback(IJsonResult result)
	{
		Debug.Log("Error report received by the server.");
	}
}
