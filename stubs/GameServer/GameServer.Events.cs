// Stand-in for the game's server: events and collect events, the advent calendar, the confetti
// fountain's treasure chests, the dolphin show, the shop's special, structure-pack and payment
// offers, the first payment bonus, the coin exchange, the payment configuration and the check after
// a payment. Purchases with real money are credited only by ValidatePurchase, the payment
// validation the payment module sends after the store confirmed a purchase; user__afterPayment
// tells what that record holds and nothing else.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		/// <summary>
		/// The path (after Url) the payment module is pointed at for its validation; a form posted
		/// there is answered with the plain text of ValidatePurchase.
		/// </summary>
		public const string PaymentValidationPath = "payment__validate";

		/// <summary>The store name in the receipts of the store stand-in (UnityEngine.Purchasing.StandInStore).</summary>
		public const string ReceiptStore = "StandInStore";

		private static JObject RewardJson(RewardContent content)
		{
			return new JObject
			{
				{ "money", content.Money },
				{ "coins", content.Coins },
				{ "experience", content.Experience },
				{ "items", content.ItemsJson() },
				{ "structures", new JArray(content.Structures) }
			};
		}

		/// <summary>A reward as the reward keys of a reply, beside the totals: "structures" only when there are some.</summary>
		private static void AddStructures(JObject reply, RewardContent content)
		{
			if (content.Structures.Count > 0)
			{
				reply["structures"] = new JArray(content.Structures);
			}
		}

		private static int Seconds(double seconds)
		{
			return (int)Math.Ceiling(Math.Max(0, seconds));
		}

		// ---- Advent calendar ----

		private JObject CalendarJson(CalendarState calendar)
		{
			int current = calendar.CurrentDoor(Now);
			return new JObject
			{
				{ "id", calendar.ID },
				{ "background", calendar.Background },
				{ "foreground", calendar.Foreground },
				{ "currentDoor", current },
				{ "premiumOpenCost", calendar.PremiumOpenCost },
				{ "rows", calendar.Rows },
				{ "lines", calendar.Lines },
				{ "timeRemaining", Seconds(calendar.End - Now) },
				{
					"doors", new JArray(calendar.Doors.Select(d => new JObject
					{
						{ "id", d.ID }, { "day", d.Day }, { "month", d.Month }, { "open", d.Opened },
						{ "x", d.X }, { "y", d.Y }, { "size", d.Size }
					}))
				}
			};
		}

		private CalendarDoorState Door(CalendarState calendar, int number)
		{
			CalendarDoorState door = calendar.Doors.FirstOrDefault(d => d.ID == number);
			if (door == null)
			{
				throw new ServerError("badValue", "no door " + number);
			}
			return door;
		}

		/// <summary>Opens a door: its gift goes to the player at once, structures as gifts.</summary>
		private JObject OpenDoor(CalendarState calendar, CalendarDoorState door)
		{
			JObject reply = new JObject { { "calendarID", calendar.ID }, { "door", door.ID } };
			door.Opened = true;
			Player.Grant(reply, door.Reward);
			reply["gift"] = RewardJson(door.Reward);
			return Player.Totals(reply);
		}

		[Function("event__getCurrentCalendars")]
		private JToken GetCurrentCalendars(JObject request)
		{
			Player.StartEvents(Now);
			return new JObject
			{
				{
					"calendars", new JArray(Player.Calendars.Where(c => c.Running(Now)).Select(c => new JObject
					{
						{ "id", c.ID }, { "currentDoor", c.CurrentDoor(Now) }, { "timeRemaining", Seconds(c.End - Now) }
					}))
				}
			};
		}

		[Function("event__getCalendarOverview")]
		private JToken GetCalendarOverview(JObject request)
		{
			Player.StartEvents(Now);
			CalendarState calendar = Player.Calendar(Int(request, "calendarID"));
			if (!calendar.Running(Now))
			{
				return Player.Warning("calendarOver");
			}
			return CalendarJson(calendar);
		}

		/// <summary>What an earlier door holds, and whether it was opened.</summary>
		[Function("event__getOldCalendarContent")]
		private JToken GetOldCalendarContent(JObject request)
		{
			Player.StartEvents(Now);
			CalendarState calendar = Player.Calendar(Int(request, "calendarID"));
			CalendarDoorState door = Door(calendar, Int(request, "number"));
			if (door.ID > calendar.CurrentDoor(Now))
			{
				return Player.Warning("doorLocked");
			}
			return new JObject
			{
				{ "calendarID", calendar.ID }, { "door", door.ID }, { "open", door.Opened },
				{ "premiumOpenCost", calendar.PremiumOpenCost }, { "gift", RewardJson(door.Reward) }
			};
		}

		[Function("event__getTodaysCalendarGift")]
		private JToken GetTodaysCalendarGift(JObject request)
		{
			Player.StartEvents(Now);
			CalendarState calendar = Player.Calendar(Int(request, "calendarID"));
			Require(Flag(request, "noBox"), "calendar gifts are given without a gift box only");
			if (!calendar.Running(Now))
			{
				return Player.Warning("calendarOver");
			}
			CalendarDoorState door = Door(calendar, calendar.CurrentDoor(Now));
			if (door.Opened)
			{
				return Player.Warning("doorOpened");
			}
			return OpenDoor(calendar, door);
		}

		/// <summary>An earlier door the player missed, opened for the calendar's diamond price.</summary>
		[Function("event__buyOldCalendarGift")]
		private JToken BuyOldCalendarGift(JObject request)
		{
			Player.StartEvents(Now);
			CalendarState calendar = Player.Calendar(Int(request, "calendarID"));
			CalendarDoorState door = Door(calendar, Int(request, "number"));
			Require(Flag(request, "noBox"), "calendar gifts are given without a gift box only");
			if (!calendar.Running(Now))
			{
				return Player.Warning("calendarOver");
			}
			if (door.ID >= calendar.CurrentDoor(Now))
			{
				return Player.Warning("doorNotMissed");
			}
			if (door.Opened)
			{
				return Player.Warning("doorOpened");
			}
			if (!Player.Pay(0, calendar.PremiumOpenCost))
			{
				return Player.Warning("notEnoughCoins");
			}
			return OpenDoor(calendar, door);
		}

		// ---- Events ----

		private JObject EventJson(EventState e)
		{
			JObject json = new JObject { { "id", e.ID }, { "name", e.Name }, { "type", e.Type }, { "timeRemaining", e.Remaining(Now) } };
			if (e.Type == EventState.Collect)
			{
				json["itemID"] = e.ItemID;
				json["amountCollected"] = e.Collected;
				json["milestones"] = new JArray(e.Milestones.Select(m => new JObject
				{
					{ "tier", m.Tier }, { "amount", m.Amount }, { "money", m.Reward.Money }, { "coins", m.Reward.Coins },
					{ "building", m.Reward.Structures.Count > 0 ? m.Reward.Structures[0] : 0 }, { "items", m.Reward.ItemsJson() }
				}));
			}
			else
			{
				json["points"] = e.Points;
				json["rewardLevels"] = new JArray(e.RewardLevels);
				json["rewards"] = new JArray(e.Cards.Select(c => new JObject { { "id", c.ID }, { "item", c.Reward }, { "amount", c.Amount }, { "opened", c.Opened } }));
			}
			return json;
		}

		/// <summary>The events the player takes part in: running ones and ended ones whose rewards wait.</summary>
		[Function("event__getRunningEventsInformation")]
		private JToken GetRunningEvents(JObject request)
		{
			Player.StartEvents(Now);
			return new JObject { { "events", new JArray(Player.Events.Where(e => e.Start <= Now && !e.Claimed).Select(EventJson)) } };
		}

		/// <summary>Hands in items of a running collect event.</summary>
		[Function("event__increasePoints")]
		private JToken IncreaseEventPoints(JObject request)
		{
			Player.StartEvents(Now);
			EventState e = Player.Event(Int(request, "eventID"));
			int amount = Int(request, "amount");
			Require(e.Type == EventState.Collect, "event " + e.ID + " is no collect event");
			Require(amount > 0, "amount must be positive");
			if (Now >= e.End || e.Claimed)
			{
				return Player.Warning("eventOver");
			}
			if (Player.Amount(e.ItemID) < amount)
			{
				return Player.Warning("notEnoughItems");
			}
			JObject reply = new JObject { { "eventID", e.ID } };
			Player.ChangeItem(reply, e.ItemID, -amount);
			e.Collected += amount;
			reply["amountCollected"] = e.Collected;
			return Player.Totals(reply);
		}

		/// <summary>The rewards of every milestone a collect event reached, once it has ended.</summary>
		[Function("event__receiveRewards")]
		private JToken ReceiveEventRewards(JObject request)
		{
			Player.StartEvents(Now);
			EventState e = Player.Event(Int(request, "eventID"));
			Require(e.Type == EventState.Collect, "event " + e.ID + " is no collect event");
			if (Now < e.End)
			{
				return Player.Warning("eventRunning");
			}
			if (e.Claimed)
			{
				return Player.Warning("rewardsReceived");
			}
			RewardContent rewards = new RewardContent();
			foreach (CollectMilestoneState milestone in e.Milestones.Where(m => e.Collected >= m.Amount))
			{
				rewards.Add(milestone.Reward);
			}
			e.Claimed = true;
			JObject reply = new JObject { { "eventID", e.ID } };
			Player.Grant(reply, rewards);
			AddStructures(reply, rewards);
			return Player.Totals(reply);
		}

		/// <summary>
		/// Turns a card of a friend reward event: free while the points allow more cards, else for
		/// diamonds ("coins" set); without diamonds and no free card left the reply asks the price.
		/// </summary>
		[Function("event__flipDecoEventReward")]
		private JToken FlipEventCard(JObject request)
		{
			Player.StartEvents(Now);
			EventState e = Player.Event(Int(request, "eventID"));
			bool forCoins = Flag(request, "coins");
			Require(e.Type == EventState.FriendReward, "event " + e.ID + " has no reward cards");
			if (Now >= e.End || e.Claimed)
			{
				return Player.Warning("eventOver");
			}
			List<EventCardState> closed = e.Cards.Where(c => !c.Opened).ToList();
			if (closed.Count == 0)
			{
				return Player.Warning("noCardsLeft");
			}
			int opened = e.Cards.Count - closed.Count;
			if (forCoins)
			{
				if (!Player.Pay(0, e.CardPrice))
				{
					return Player.Warning("notEnoughCoins");
				}
				e.BoughtCards++;
			}
			else if (opened - e.BoughtCards >= e.FreeCards)
			{
				return new JObject { { "eventID", e.ID }, { "price", e.CardPrice }, { "eventPoints", e.Points } };
			}
			EventCardState card = closed[new Random(Player.ID * 31 + e.ID * 7 + opened).Next(closed.Count)];
			card.Opened = true;
			return Player.Totals(new JObject { { "eventID", e.ID }, { "rewardID", card.ID }, { "eventPoints", e.Points } });
		}

		/// <summary>Gives what the turned cards of a friend reward event show; the event is then over.</summary>
		[Function("event__claimDecoEventReward")]
		private JToken ClaimEventCards(JObject request)
		{
			Player.StartEvents(Now);
			EventState e = Player.Event(Int(request, "eventID"));
			Require(e.Type == EventState.FriendReward, "event " + e.ID + " has no reward cards");
			if (e.Claimed)
			{
				return Player.Warning("rewardsReceived");
			}
			List<EventCardState> opened = e.Cards.Where(c => c.Opened).ToList();
			if (opened.Count == 0)
			{
				return Player.Warning("noReward");
			}
			RewardContent rewards = new RewardContent();
			foreach (EventCardState card in opened)
			{
				switch (card.Reward)
				{
					case -3:
						rewards.Coins += card.Amount;
						break;
					case -2:
						rewards.Money += card.Amount;
						break;
					case -1:
						rewards.Experience += card.Amount;
						break;
					default:
						rewards.Add(new RewardContent { Items = new Dictionary<int, int> { { card.Reward, card.Amount } } });
						break;
				}
			}
			e.Claimed = true;
			JObject reply = new JObject { { "eventID", e.ID } };
			Player.Grant(reply, rewards);
			return Player.Totals(reply);
		}

		// ---- Confetti fountain ----

		private JObject TreasureJson(JObject reply)
		{
			RewardContent reward = PlayerState.ChestReward(Player.TreasureChest);
			reply["chestID"] = Player.TreasureChest;
			reply["confettiHave"] = Player.ConfettiCollected;
			reply["confettiNeed"] = PlayerState.ChestNeed(Player.TreasureChest);
			reply["rewardMoney"] = reward.Money;
			reply["rewardPremium"] = reward.Coins;
			reply["rewardExperience"] = reward.Experience;
			reply["rewardItem"] = reward.Items.Count > 0 ? reward.Items.Keys.First() : 0;
			reply["rewardBuilding"] = reward.Structures.Count > 0 ? reward.Structures[0] : 0;
			return reply;
		}

		/// <summary>The fountain's next chest: the confetti it needs and what it holds.</summary>
		[Function("treasure__getTreasureCost")]
		private JToken GetTreasureCost(JObject request)
		{
			return TreasureJson(new JObject());
		}

		/// <summary>Opens the chest once the fountain holds its confetti; the next chest follows.</summary>
		[Function("treasure__openChest")]
		private JToken OpenChest(JObject request)
		{
			int need = PlayerState.ChestNeed(Player.TreasureChest);
			if (Player.ConfettiCollected < need)
			{
				return Player.Warning("notEnoughConfetti");
			}
			RewardContent reward = PlayerState.ChestReward(Player.TreasureChest);
			JObject reply = new JObject { { "openedChestID", Player.TreasureChest } };
			Player.ConfettiCollected -= need;
			Player.Grant(reply, reward);
			AddStructures(reply, reward);
			Player.TreasureChest++;
			return Player.Totals(TreasureJson(reply));
		}

		// ---- Dolphin show ----

		private JObject DolphinReply(JObject reply)
		{
			reply["dolphinStatus"] = Player.DolphinJson(Now);
			return Player.Totals(reply);
		}

		/// <summary>The show that is running (renovated tank), or a refusal naming what is missing.</summary>
		private string DolphinShowProblem()
		{
			Player.UpdateDolphinShow(Now);
			if (!Player.Dolphin.RenovationDone)
			{
				return "dolphinNotRenovated";
			}
			return Player.Dolphin.HasShow ? null : "noShow";
		}

		private int RenovationSkipPrice()
		{
			return Math.Max(1, (int)Math.Ceiling((Player.Dolphin.RenovationEnd - Now) / 900.0));
		}

		private int CooldownSkipPrice()
		{
			return Math.Max(1, (int)Math.Ceiling((Player.Dolphin.CooldownEnd - Now) / 1800.0));
		}

		[Function("dolphin__getDolphinShowStatus")]
		private JToken GetDolphinShowStatus(JObject request)
		{
			return DolphinReply(new JObject());
		}

		[Function("dolphin__getRenovationCost")]
		private JToken GetDolphinRenovationCost(JObject request)
		{
			return new JObject
			{
				{ "items", new JArray(PlayerState.DolphinRenovationItems.Select(i => new JObject { { "item", i.Key }, { "amount", i.Value } })) },
				{ "renovationMoney", PlayerState.DolphinRenovationMoney },
				{ "renovationCoins", PlayerState.DolphinRenovationCoins }
			};
		}

		/// <summary>
		/// Renovates the tank: with "premium" for diamonds, else for the items and the money. A
		/// player short of items or money is told the diamond price instead.
		/// </summary>
		[Function("dolphin__renovateDolphinTank")]
		private JToken RenovateDolphinTank(JObject request)
		{
			bool premium = Flag(request, "premium");
			DolphinShowState d = Player.Dolphin;
			if (!Player.DolphinUnlocked)
			{
				return Player.Warning("dolphinLocked");
			}
			if (d.RenovationStarted)
			{
				return Player.Warning("renovationStarted");
			}
			JObject reply = new JObject();
			if (premium)
			{
				if (!Player.Pay(0, PlayerState.DolphinRenovationCoins))
				{
					return Player.Warning("notEnoughCoins");
				}
			}
			else
			{
				string missing = PlayerState.DolphinRenovationItems.Any(i => Player.Amount(i.Key) < i.Value) ? "notEnoughItems" : Player.Money < PlayerState.DolphinRenovationMoney ? "notEnoughMoney" : null;
				if (missing != null)
				{
					JObject warning = Player.Warning(missing);
					warning["renovationCoins"] = PlayerState.DolphinRenovationCoins;
					return warning;
				}
				Player.Pay(PlayerState.DolphinRenovationMoney, 0);
				foreach (KeyValuePair<int, int> item in PlayerState.DolphinRenovationItems)
				{
					Player.ChangeItem(reply, item.Key, -item.Value);
				}
			}
			d.RenovationStarted = true;
			d.RenovationEnd = Now + PlayerState.DolphinRenovationTime;
			reply["renovationEnd"] = PlayerState.DolphinRenovationTime;
			return Player.Totals(reply);
		}

		[Function("dolphin__skipRenovationTimePrice")]
		private JToken GetSkipRenovationPrice(JObject request)
		{
			DolphinShowState d = Player.Dolphin;
			if (!d.RenovationStarted || d.RenovationDone || d.RenovationEnd <= Now)
			{
				return Player.Warning("noRenovationRunning");
			}
			return new JObject { { "price", RenovationSkipPrice() }, { "renovationEnd", Seconds(d.RenovationEnd - Now) } };
		}

		[Function("dolphin__skipRenovationTime")]
		private JToken SkipRenovationTime(JObject request)
		{
			DolphinShowState d = Player.Dolphin;
			if (!d.RenovationStarted || d.RenovationDone || d.RenovationEnd <= Now)
			{
				return Player.Warning("noRenovationRunning");
			}
			if (!Player.Pay(0, RenovationSkipPrice()))
			{
				return Player.Warning("notEnoughCoins");
			}
			d.RenovationEnd = Now;
			return Player.Totals(new JObject { { "renovationEnd", 0 } });
		}

		/// <summary>Ends the renovation once its time is over; the first show is there at once.</summary>
		[Function("dolphin__finishRenovation")]
		private JToken FinishDolphinRenovation(JObject request)
		{
			DolphinShowState d = Player.Dolphin;
			if (!d.RenovationStarted)
			{
				return Player.Warning("noRenovationRunning");
			}
			if (d.RenovationEnd > Now)
			{
				JObject warning = Player.Warning("renovationRunning");
				warning["renovationEnd"] = Seconds(d.RenovationEnd - Now);
				return warning;
			}
			d.RenovationDone = true;
			return DolphinReply(new JObject());
		}

		private JObject DeliveredReply(JObject reply, int itemID)
		{
			DolphinShowState d = Player.Dolphin;
			reply["itemID"] = itemID;
			reply["have"] = itemID == d.ItemA ? d.HaveA : d.HaveB;
			reply["need"] = itemID == d.ItemA ? d.NeedA : d.NeedB;
			reply["ready"] = d.Ready;
			return Player.Totals(reply);
		}

		/// <summary>The show's item of that id: what is still missing of it (0 for another item).</summary>
		private int DolphinMissing(int itemID)
		{
			DolphinShowState d = Player.Dolphin;
			Require(itemID == d.ItemA || itemID == d.ItemB, "item " + itemID + " is not wanted by the show");
			return Math.Max(0, itemID == d.ItemA ? d.NeedA - d.HaveA : d.NeedB - d.HaveB);
		}

		private void DolphinDelivered(int itemID, int amount)
		{
			if (itemID == Player.Dolphin.ItemA)
			{
				Player.Dolphin.HaveA += amount;
			}
			else
			{
				Player.Dolphin.HaveB += amount;
			}
		}

		/// <summary>Hands goods from the stock to the show, at most what it still wants.</summary>
		[Function("dolphin__deliverItems")]
		private JToken DeliverDolphinItems(JObject request)
		{
			int itemID = Int(request, "itemID");
			int amount = Int(request, "amount");
			Require(amount > 0, "amount must be positive");
			string problem = DolphinShowProblem();
			if (problem != null)
			{
				return Player.Warning(problem);
			}
			if (Player.Dolphin.Finished)
			{
				return Player.Warning("showFinished");
			}
			int missing = DolphinMissing(itemID);
			if (missing == 0)
			{
				return Player.Warning("itemComplete");
			}
			if (Player.Amount(itemID) < amount)
			{
				return Player.Warning("notEnoughItems");
			}
			int delivered = Math.Min(amount, missing);
			JObject reply = new JObject();
			Player.ChangeItem(reply, itemID, -delivered);
			DolphinDelivered(itemID, delivered);
			return DeliveredReply(reply, itemID);
		}

		/// <summary>
		/// Filling a good for diamonds: what the stock has goes in, the rest is bought. "fromStock"
		/// and "amount" (bought) tell the split, "price" the diamonds.
		/// </summary>
		private JObject DolphinFillPrice(int itemID, JObject reply)
		{
			int missing = DolphinMissing(itemID);
			int fromStock = Math.Min(missing, Player.Amount(itemID));
			int bought = missing - fromStock;
			reply["itemID"] = itemID;
			reply["missing"] = missing;
			reply["fromStock"] = fromStock;
			reply["amount"] = bought;
			reply["price"] = bought > 0 ? PlayerState.ItemCoins(itemID, bought) : 0;
			return reply;
		}

		[Function("dolphin__deliverItemsForCoinsPrice")]
		private JToken GetCompleteFillPrice(JObject request)
		{
			int itemID = Int(request, "itemID");
			string problem = DolphinShowProblem();
			if (problem != null || Player.Dolphin.Finished)
			{
				return Player.Warning(problem ?? "showFinished");
			}
			return DolphinFillPrice(itemID, new JObject());
		}

		[Function("dolphin__getDeliverSomeItemsForCoinsAmount")]
		private JToken GetFillForCoinsAmount(JObject request)
		{
			return GetCompleteFillPrice(request);
		}

		[Function("dolphin__deliverSomeItemsForCoins")]
		private JToken DeliverSomeItemsForCoins(JObject request)
		{
			int itemID = Int(request, "itemID");
			string problem = DolphinShowProblem();
			if (problem != null || Player.Dolphin.Finished)
			{
				return Player.Warning(problem ?? "showFinished");
			}
			JObject price = DolphinFillPrice(itemID, new JObject());
			int missing = (int)price["missing"];
			if (missing == 0)
			{
				return Player.Warning("itemComplete");
			}
			if (!Player.Pay(0, (int)price["price"]))
			{
				return Player.Warning("notEnoughCoins");
			}
			JObject reply = new JObject();
			int fromStock = (int)price["fromStock"];
			if (fromStock > 0)
			{
				Player.ChangeItem(reply, itemID, -fromStock);
			}
			DolphinDelivered(itemID, missing);
			return DeliveredReply(reply, itemID);
		}

		/// <summary>
		/// One spectator's part of the reward. The first part starts the show (it must have its
		/// goods) and its cooldown; after all parts there is nothing left to collect.
		/// </summary>
		[Function("dolphin__startShowReceiveRewards")]
		private JToken CollectDolphinShowReward(JObject request)
		{
			string problem = DolphinShowProblem();
			if (problem != null)
			{
				return Player.Warning(problem);
			}
			DolphinShowState d = Player.Dolphin;
			if (!d.Finished)
			{
				if (!d.Ready)
				{
					return Player.Warning("showNotReady");
				}
				d.Finished = true;
				d.Rewarded = 0;
				d.CooldownEnd = Now + PlayerState.DolphinCooldown;
			}
			if (d.Rewarded >= PlayerState.DolphinRewardParts)
			{
				return Player.Warning("showRewarded");
			}
			int part = d.Rewarded;
			int money = d.RewardMoney * (part + 1) / PlayerState.DolphinRewardParts - d.RewardMoney * part / PlayerState.DolphinRewardParts;
			int points = d.RewardPoints * (part + 1) / PlayerState.DolphinRewardParts - d.RewardPoints * part / PlayerState.DolphinRewardParts;
			d.Rewarded++;
			JObject reply = new JObject { { "rewarded", d.Rewarded }, { "rewardMoney", money }, { "rewardPoints", points } };
			Player.Money += money;
			Player.AddPoints(reply, points);
			return Player.Totals(reply);
		}

		[Function("dolphin__addShowTimePrice")]
		private JToken GetExtendDolphinShowTimePrice(JObject request)
		{
			string problem = DolphinShowProblem();
			if (problem != null || Player.Dolphin.Finished)
			{
				return Player.Warning(problem ?? "showFinished");
			}
			return new JObject { { "price", PlayerState.DolphinExtendCoins }, { "time", PlayerState.DolphinExtendTime } };
		}

		[Function("dolphin__addShowTime")]
		private JToken ExtendDolphinShowTime(JObject request)
		{
			string problem = DolphinShowProblem();
			if (problem != null || Player.Dolphin.Finished)
			{
				return Player.Warning(problem ?? "showFinished");
			}
			if (!Player.Pay(0, PlayerState.DolphinExtendCoins))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.Dolphin.Deadline += PlayerState.DolphinExtendTime;
			return Player.Totals(new JObject { { "time", PlayerState.DolphinExtendTime }, { "timeout", Player.Dolphin.Deadline - Now } });
		}

		private bool DolphinCoolingDown
		{
			get
			{
				DolphinShowState d = Player.Dolphin;
				return d.Finished && d.Rewarded >= PlayerState.DolphinRewardParts && d.CooldownEnd > Now;
			}
		}

		[Function("dolphin__skipShowCooldownPrice")]
		private JToken GetSkipDolphinShowCooldownPrice(JObject request)
		{
			string problem = DolphinShowProblem();
			if (problem != null || !DolphinCoolingDown)
			{
				return Player.Warning(problem ?? "noCooldown");
			}
			return new JObject { { "price", CooldownSkipPrice() }, { "timeout", Player.Dolphin.CooldownEnd - Now } };
		}

		/// <summary>Ends the cooldown for diamonds: the next show is there at once.</summary>
		[Function("dolphin__skipShowCooldown")]
		private JToken SkipDolphinShowCooldown(JObject request)
		{
			string problem = DolphinShowProblem();
			if (problem != null || !DolphinCoolingDown)
			{
				return Player.Warning(problem ?? "noCooldown");
			}
			if (!Player.Pay(0, CooldownSkipPrice()))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.NewDolphinShow(Now);
			return DolphinReply(new JObject());
		}

		// ---- Offers and packs ----

		private static JArray Boxes(RewardContent content)
		{
			JArray boxes = new JArray();
			if (content.Money > 0)
			{
				boxes.Add(new JObject { { "type", "money" }, { "content", content.Money } });
			}
			if (content.Coins > 0)
			{
				boxes.Add(new JObject { { "type", "coins" }, { "content", content.Coins } });
			}
			Dictionary<int, int> tools = content.Items.Where(i => PlayerState.Items.Any(c => c.ID == i.Key && c.Category == "tool")).ToDictionary(i => i.Key, i => i.Value);
			Dictionary<int, int> goods = content.Items.Where(i => !tools.ContainsKey(i.Key)).ToDictionary(i => i.Key, i => i.Value);
			if (goods.Count > 0)
			{
				boxes.Add(new JObject { { "type", "items" }, { "subtype", "goods" }, { "content", new RewardContent { Items = goods }.ItemsJson() } });
			}
			if (tools.Count > 0)
			{
				boxes.Add(new JObject { { "type", "items" }, { "subtype", "tool" }, { "content", new RewardContent { Items = tools }.ItemsJson() } });
			}
			foreach (int structure in content.Structures)
			{
				boxes.Add(new JObject { { "type", "structure" }, { "content", structure } });
			}
			return boxes;
		}

		/// <summary>The running payment bonuses.</summary>
		[Function("shop__getSpecialOffer")]
		private JToken GetSpecialOffer(JObject request)
		{
			Player.StartEvents(Now);
			return new JObject
			{
				{
					"paymentBonuses", new JArray(Player.PaymentBonuses.Where(b => !b.Used && b.End > Now).Select(b => new JObject
					{
						{ "id", b.ContentID }, { "content", b.ContentID }, { "coinsPrice", b.CoinsPrice }, { "ingameCurrency", b.IngameCurrency },
						{ "packageMinimum", b.PackageMinimum }, { "image", b.ImageUrl }, { "timeRemaining", b.End - Now }
					}))
				}
			};
		}

		/// <summary>
		/// The offer packs not yet bought and running, from their level on (one that no package
		/// sells has no boxes); "nextOffer" is when the list changes next.
		/// </summary>
		[Function("shop__getPaymentOffers")]
		private JToken GetPaymentOffers(JObject request)
		{
			Player.StartEvents(Now);
			List<OfferPackState> running = Player.OfferPacks.Where(o => !o.Bought && Player.Level >= o.Level && o.Start <= Now && (o.End <= 0 || o.End > Now)).ToList();
			JObject reply = new JObject
			{
				{
					"offers", new JArray(running.Select(o => new JObject
					{
						{ "package_identifier", o.PackageId }, { "price", o.Price }, { "design", o.Design },
						{ "timer", o.End > 0 ? o.End - Now : 0 }, { "boxes", Boxes(PlayerState.Package(o.PackageId) != null ? PlayerState.Package(o.PackageId).Content : new RewardContent()) }
					}))
				}
			};
			List<double> changes = Player.OfferPacks.Where(o => !o.Bought).SelectMany(o => new[] { o.Start, o.End }).Where(t => t > Now).ToList();
			if (changes.Count > 0)
			{
				reply["nextOffer"] = changes.Min() - Now;
			}
			return reply;
		}

		/// <summary>The directors' package from its level on, until bought or over.</summary>
		[Function("shop__getNewPaymentOffers")]
		private JToken GetNewPaymentOffers(JObject request)
		{
			Player.StartEvents(Now);
			NewPaymentOfferState offer = Player.NewPaymentOffer;
			if (offer == null || offer.Bought || offer.End <= Now || Player.Level < offer.Level)
			{
				return new JObject { { "offerData", new JObject() } };
			}
			RewardContent content = PlayerState.Package(offer.PackageId).Content;
			return new JObject
			{
				{
					"offerData", new JObject
					{
						{ "id", offer.ID }, { "packageIdentifier", offer.PackageId }, { "specialStructures", new JArray(offer.SpecialStructures) },
						{ "structures", new JArray(content.Structures) }, { "items", content.ItemsJson() }, { "level", offer.Level },
						{ "money", content.Money }, { "coins", content.Coins }, { "fakePrice", offer.FakePrice }, { "realPrice", offer.RealPrice }
					}
				},
				{ "offerStart", Math.Max(0, offer.Start - Now) },
				{ "offerEnd", offer.End - Now }
			};
		}

		private bool StructurePackOpen(StructurePackState pack)
		{
			return pack != null && !pack.Bought && pack.End > Now && Player.Level >= pack.Level;
		}

		[Function("shop__getCurrentStructurePack")]
		private JToken GetCurrentStructurePack(JObject request)
		{
			Player.StartEvents(Now);
			StructurePackState pack = Player.StructurePack;
			if (!StructurePackOpen(pack))
			{
				return new JObject { { "offerData", new JObject() } };
			}
			return new JObject
			{
				{
					"offerData", new JObject
					{
						{ "id", pack.ID }, { "mainStructure", pack.MainStructure }, { "structures", new JArray(pack.Content.Structures) },
						{ "items", pack.Content.ItemsJson() }, { "discount", pack.Discount }, { "level", pack.Level }, { "coins", pack.Coins }
					}
				},
				{ "start", Math.Max(0, pack.Start - Now) },
				{ "end", pack.End - Now }
			};
		}

		[Function("shop__buyCurrentStructurePack")]
		private JToken BuyCurrentStructurePack(JObject request)
		{
			Player.StartEvents(Now);
			StructurePackState pack = Player.StructurePack;
			if (!StructurePackOpen(pack) || pack.Start > Now)
			{
				return Player.Warning("offerOver");
			}
			if (!Player.Pay(0, pack.Coins))
			{
				return Player.Warning("notEnoughCoins");
			}
			pack.Bought = true;
			JObject reply = new JObject { { "packID", pack.ID } };
			Player.Grant(reply, pack.Content);
			AddStructures(reply, pack.Content);
			return Player.Totals(reply);
		}

		/// <summary>The structure of a running payment bonus, bought on its own for its diamond price.</summary>
		[Function("shop__buySpecialOffer")]
		private JToken BuySpecialOffer(JObject request)
		{
			Player.StartEvents(Now);
			int id = Int(request, "id");
			PaymentBonusState bonus = Player.PaymentBonuses.FirstOrDefault(b => b.ContentID == id);
			Require(bonus != null, "no special offer " + id);
			if (bonus.Used || bonus.End <= Now)
			{
				return Player.Warning("offerOver");
			}
			if (!Player.Pay(0, bonus.CoinsPrice))
			{
				return Player.Warning("notEnoughCoins");
			}
			bonus.Used = true;
			RewardContent content = new RewardContent { Structures = new List<int> { bonus.ContentID } };
			JObject reply = new JObject { { "id", id } };
			Player.Grant(reply, content);
			AddStructures(reply, content);
			return Player.Totals(reply);
		}

		[Function("shop__getFirstPaymentBonus")]
		private JToken GetFirstPaymentBonus(JObject request)
		{
			if (Player.HasFirstPayment)
			{
				return Player.Warning("firstPaymentDone");
			}
			return new JObject { { "firstPayment", new JObject { { "content", PlayerState.FirstPaymentStructure }, { "coins", PlayerState.FirstPaymentValue } } } };
		}

		// ---- Coin exchange ----

		[Function("user__getExchangeRate")]
		private JToken GetExchangeRate(JObject request)
		{
			return new JObject { { "premium", 1 }, { "money", PlayerState.ExchangeRate }, { "packages", CoinPackagesJson() } };
		}

		private static JArray CoinPackagesJson()
		{
			return new JArray(PlayerState.CoinPackages.Select(p => new JObject
			{
				{ "id", p.ID }, { "coins", p.Coins }, { "money", p.Money }, { "special", p.Special },
				{ "bonus_amount", p.BonusAmount }, { "bonus_percent", p.BonusPercent }
			}));
		}

		[Function("user__exchangeCoins")]
		private JToken ExchangeCoins(JObject request)
		{
			int amount = Int(request, "amount");
			Require(amount > 0, "amount must be positive");
			if (!Player.Pay(0, amount))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.Money += amount * PlayerState.ExchangeRate;
			return Player.Totals(new JObject { { "exchangedMoney", amount * PlayerState.ExchangeRate } });
		}

		[Function("user__exchangeCoinsPackage")]
		private JToken ExchangeCoinsPackage(JObject request)
		{
			int id = Int(request, "packageID");
			CoinPackageConfig package = PlayerState.CoinPackages.FirstOrDefault(p => p.ID == id);
			Require(package != null, "no coin package " + id);
			if (!Player.Pay(0, package.Coins))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.Money += package.Money;
			return Player.Totals(new JObject { { "exchangedMoney", package.Money } });
		}

		// ---- Payments ----

		/// <summary>The store packages the payment module is set up with, and the coin exchange packages.</summary>
		[Function("user__getPaymentConfig")]
		private JToken GetPaymentConfig(JObject request)
		{
			return new JObject
			{
				{
					"items", new JArray(PlayerState.PaymentPackages.Select(p => new JObject
					{
						{ "packageId", p.PackageId }, { "type", p.Type }, { "value", p.Value }, { "bonusValue", p.BonusValue },
						{ "tier", p.Tier }, { "isBonusOffer", p.IsBonusOffer }, { "ingameCurrency", p.IngameCurrency }, { "bonusItems", new JArray(p.BonusItems) }
					}))
				},
				{ "coinPackages", CoinPackagesJson() }
			};
		}

		/// <summary>
		/// What the server credited for confirmed purchases since the last time it was asked: each
		/// purchase is told once. Without a confirmed purchase the list is empty.
		/// </summary>
		[Function("user__afterPayment")]
		private JToken AfterPayment(JObject request)
		{
			JObject reply = new JObject();
			JArray payments = new JArray();
			JArray changes = new JArray();
			foreach (PurchaseRecord record in Player.Purchases.Where(p => !p.Reported))
			{
				record.Reported = true;
				JObject payment = RewardJson(record.Credited);
				payment["packageId"] = record.PackageId;
				payment["firstPayment"] = record.FirstPayment;
				payments.Add(payment);
				foreach (KeyValuePair<int, int> item in record.Credited.Items)
				{
					changes.Add(new JObject { { "item", item.Key }, { "amount", item.Value } });
				}
			}
			reply["payments"] = payments;
			if (changes.Count > 0)
			{
				reply["itemChanges"] = changes;
			}
			reply["hasFirstPayment"] = Player.HasFirstPayment;
			return Player.Totals(reply);
		}

		/// <summary>
		/// The payment validation the payment module posts (a form: user, game, land, server, payart,
		/// packid, hash, receipt_id and request, the store receipt) once the store confirmed a
		/// purchase. It answers "ok" after crediting the purchase, else the reason. A purchase is
		/// credited only for the player, for a package of the configuration, with the module's
		/// signature and a receipt of the store that was not credited before.
		/// </summary>
		public string ValidatePurchase(string formBody)
		{
			lock (gate)
			{
				Calls.Add(PaymentValidationPath);
				Dictionary<string, string> form = new Dictionary<string, string>();
				foreach (string field in (formBody ?? string.Empty).Split('&').Where(f => f.Length > 0))
				{
					int split = field.IndexOf('=');
					string key = Uri.UnescapeDataString((split < 0 ? field : field.Substring(0, split)).Replace('+', ' '));
					form[key] = split < 0 ? string.Empty : Uri.UnescapeDataString(field.Substring(split + 1).Replace('+', ' '));
				}
				string[] fields = { "user", "game", "land", "server", "payart", "packid", "hash", "receipt_id", "request" };
				string absent = fields.FirstOrDefault(f => !form.ContainsKey(f));
				if (absent != null)
				{
					return "missing " + absent;
				}
				if (form["user"] != Player.ID.ToString())
				{
					return "unknown user";
				}
				PaymentPackage package = PlayerState.Package(form["packid"]);
				if (package == null)
				{
					return "unknown package";
				}
				string signed = Player.PaymentSalt + Player.PaymentSecret + form["user"] + form["game"] + form["land"] + form["server"] + form["payart"] + form["packid"] + form["receipt_id"];
				string hash;
				using (MD5 md5 = MD5.Create())
				{
					hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(signed))).Replace("-", string.Empty).ToLowerInvariant();
				}
				if (hash != form["hash"])
				{
					return "wrong hash";
				}
				string transaction;
				try
				{
					JObject receipt = JObject.Parse(form["request"]);
					transaction = (string)receipt["TransactionID"];
					if ((string)receipt["Store"] != ReceiptStore || string.IsNullOrEmpty(transaction))
					{
						return "invalid receipt";
					}
				}
				catch (Newtonsoft.Json.JsonException)
				{
					return "invalid receipt";
				}
				if (Player.Purchases.Any(p => p.TransactionID == transaction))
				{
					return "receipt already credited";
				}
				Player.StartEvents(Now);
				Player.CreditPurchase(transaction, package, Now);
				return "ok";
			}
		}
	}
}
