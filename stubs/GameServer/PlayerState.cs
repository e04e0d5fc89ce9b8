// Stand-in for the game's server: the in-memory state of its one player. Each area of the game keeps
// its part in a PlayerState.Area.cs file; this file holds the account, the totals, the stock and the
// levels. The item catalogue is in PlayerState.Items.cs, the buildings in PlayerState.Buildings.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class PlayerState
	{
		/// <summary>Experience needed to reach each level: level n starts at LevelThresholds[n - 1].</summary>
		public static readonly int[] LevelThresholds = { 0, 20, 60, 130, 250, 450, 750, 1200, 1800, 2600, 3600, 5000, 7000, 9500, 12500 };

		public int ID = 4711;
		public string Name = "Player";
		public string DeviceID;
		public string Password;
		public string Ssid;
		/// <summary>Every session id handed out to the player.</summary>
		public readonly HashSet<string> Sessions = new HashSet<string>();
		public int Money = 500;
		public int Coins = 20;
		public int Points;
		public int Visitors = 10;
		public int Avatar = 1;
		public bool HasFirstPayment;
		public int TutorialStep;
		public readonly Dictionary<int, int> Stock = new Dictionary<int, int> { { 1, 6 }, { 2, 4 }, { 20, 2 }, { 21, 2 } };

		public int Level
		{
			get
			{
				int level = 1;
				while (level < LevelThresholds.Length && Points >= LevelThresholds[level])
				{
					level++;
				}
				return level;
			}
		}

		public int Amount(int itemID)
		{
			int amount;
			return Stock.TryGetValue(itemID, out amount) ? amount : 0;
		}

		/// <summary>Changes the stock and notes the change in the reply's "itemChanges".</summary>
		public void ChangeItem(JObject reply, int itemID, int change)
		{
			if (Items.All(i => i.ID != itemID))
			{
				throw new ServerError("badValue", "unknown item " + itemID);
			}
			int amount = Amount(itemID) + change;
			if (amount < 0)
			{
				throw new ServerError("badValue", "not enough of item " + itemID);
			}
			Stock[itemID] = amount;
			JArray changes = reply["itemChanges"] as JArray;
			if (changes == null)
			{
				changes = new JArray();
				reply["itemChanges"] = changes;
			}
			changes.Add(new JObject { { "item", itemID }, { "amount", change } });
		}

		/// <summary>True when the player has the money and coins; then they are taken.</summary>
		public bool Pay(int money, int coins)
		{
			if (money < 0 || coins < 0)
			{
				throw new ServerError("badValue", "a price cannot be negative");
			}
			if (Money < money || Coins < coins)
			{
				return false;
			}
			Money -= money;
			Coins -= coins;
			return true;
		}

		/// <summary>
		/// Adds experience; a new level puts what it unlocks and its reward (money and coins,
		/// already added) in the reply.
		/// </summary>
		public void AddPoints(JObject reply, int points)
		{
			int oldLevel = Level;
			Points += points;
			for (int level = oldLevel + 1; level <= Level; level++)
			{
				JArray unlocks = reply["unlocks"] as JArray ?? new JArray();
				foreach (ItemConfig item in Items.Where(i => i.Level == level))
				{
					unlocks.Add(new JObject { { "id", item.ID }, { "name", item.Name }, { "type", 2 } });
				}
				reply["unlocks"] = unlocks;
				int money = 100 * level;
				int coins = 1;
				Money += money;
				Coins += coins;
				reply["levelupMoney"] = ((int?)reply["levelupMoney"] ?? 0) + money;
				reply["levelupCoins"] = ((int?)reply["levelupCoins"] ?? 0) + coins;
				reply["levelupItems"] = reply["levelupItems"] ?? new JArray();
			}
		}

		/// <summary>Puts the totals in a reply, as every reply that changes them does.</summary>
		public JObject Totals(JObject reply)
		{
			reply["money"] = Money;
			reply["coins"] = Coins;
			reply["points"] = Points;
			reply["level"] = Level;
			reply["expCurrentLevel"] = LevelThresholds[Level - 1];
			reply["expNextLevel"] = Level < LevelThresholds.Length ? LevelThresholds[Level] : LevelThresholds[Level - 1];
			reply["visitors"] = Visitors;
			return reply;
		}

		/// <summary>The player's data as the game's PlayerData takes it.</summary>
		public JObject ToJson()
		{
			JObject player = Totals(new JObject());
			player["id"] = ID;
			player["name"] = Name;
			player["avatar"] = Avatar;
			player["hasFirstPayment"] = HasFirstPayment;
			return player;
		}

		/// <summary>A refusal the game shows to the player, with the totals as they stand.</summary>
		public JObject Warning(string code)
		{
			JObject reply = Totals(new JObject());
			reply["warning"] = code;
			return reply;
		}

		/// <summary>The stock as [{"item", "amount"}].</summary>
		public JArray StockJson()
		{
			return new JArray(Stock.Select(s => new JObject { { "item", s.Key }, { "amount", s.Value } }));
		}
	}
}
