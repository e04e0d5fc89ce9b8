// Stand-in for the game's server: the customers' functions. The trading post's orders and trucks
// (customers__getQuests ... customers__bringBackTruck), the wholesale customer
// (customers__*SpecialCustomer*), the park's visitors (customers__*CircusCustomer*,
// customers__*ConfettiVisitor*), the trader (trader__*), the tasks and story quests (task__*) and
// the pets with their wildlife quests (wildlife__*). Times in replies are seconds from now.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		// ---- Replies ----

		private static JArray CustomersItems(IEnumerable<KeyValuePair<int, int>> items)
		{
			return new JArray(items.Select(i => new JObject { { "item", i.Key }, { "amount", i.Value } }));
		}

		private JObject CustomersQuestList(JObject reply)
		{
			double now = Now;
			reply["customers"] = new JArray(Player.TradingCustomers.Select(c => new JObject
			{
				{ "id", c.ID },
				{ "avatar", c.Avatar },
				{ "items", CustomersItems(new[] { new KeyValuePair<int, int>(c.ItemID, c.Amount) }) },
				{ "money", c.Money },
				{ "duration", Math.Max(0, c.ReadyAt - now) },
				{ "skipCost", PlayerState.SkipPrice(c.ReadyAt - now) }
			}));
			reply["slotCost"] = Player.TradingSlotCost;
			return reply;
		}

		private JObject CustomersTruckList(JObject reply)
		{
			double now = Now;
			Player.ReturnLeasedTrucks(now);
			reply["trucks"] = new JArray(Player.SortedTrucks(now).Select(t => new JObject
			{
				{ "id", t.ID },
				{ "money", t.Money },
				{ "transitDuration", Math.Max(0, t.TransitEnd - now) },
				{ "leasingDuration", t.ID == 1 ? -1 : Math.Max(-1, t.LeaseEnd - now) }
			}));
			reply["transitTime"] = PlayerState.TruckTransitTime;
			return reply;
		}

		private JObject CustomersSpecial(JObject reply)
		{
			double now = Now;
			// Below its level no customer comes: an empty order, here and never leaving (-1).
			SpecialCustomerState customer = Player.Level >= PlayerState.SpecialCustomerLevel
				? Player.CurrentSpecialCustomer(now)
				: new SpecialCustomerState { ArriveAt = now, LeaveAt = now - 1 };
			reply["items"] = CustomersItems(customer.Items);
			reply["reward"] = customer.Reward;
			reply["startTime"] = Math.Max(0, customer.ArriveAt - now);
			reply["endTime"] = customer.LeaveAt - now;
			reply["exchangeRatio"] = PlayerState.SpecialCustomerExchangeRatio;
			reply["extendCustomerTime"] = PlayerState.SpecialCustomerExtendTime;
			reply["extendCustomerPrice"] = PlayerState.SpecialCustomerExtendPrice;
			return reply;
		}

		private JObject CustomersTrading(TraderOrderState order)
		{
			double now = Now;
			return new JObject
			{
				{ "id", order.ID },
				{ "duration", order.Duration },
				{ "endTimeStamp", (long)order.ReadyAt },
				{ "secondsLeft", Math.Max(0, order.ReadyAt - now) },
				{ "received", order.Received },
				{ "items", CustomersItems(order.Items) }
			};
		}

		private JObject CustomersTaskList(JObject reply)
		{
			double now = Now;
			reply["tasks"] = new JArray(Player.Tasks.Select(t => new JObject
			{
				{ "id", t.ID },
				{ "characterID", t.CharacterID },
				{ "type", t.Type },
				{ "targetID", t.TargetID },
				{ "goalAmount", t.Goal },
				{ "currentAmount", Player.TaskProgress(t) },
				{ "rewardID", t.RewardID },
				{ "rewardAmount", t.RewardAmount },
				{ "startTime", Math.Max(0, t.ReadyAt - now) },
				{ "isTutorial", t.IsTutorial }
			}));
			return reply;
		}

		private JObject CustomersPet(PetState pet)
		{
			double now = Now;
			return new JObject
			{
				{ "id", pet.ID },
				{ "type", pet.Type },
				{ "lookType", pet.LookType },
				{ "name", pet.Name },
				{ "sleepTime", Math.Max(0, pet.AwakeUntil - now) },
				{ "lastPayout", now - pet.LastPayout }
			};
		}

		private JObject CustomersWildlifeQuest(WildlifeQuestState quest)
		{
			JObject json = new JObject
			{
				{ "type", quest.Type },
				{ "startTime", Math.Max(0, quest.ReadyAt - Now) },
				{ "isRunning", quest.Running },
				{ "isFinished", false }
			};
			if (quest.Running)
			{
				CustomersQuestReward(json, quest);
			}
			return json;
		}

		private static JObject CustomersQuestReward(JObject json, WildlifeQuestState quest)
		{
			json["isMoneyReward"] = quest.IsMoneyReward;
			json["reward"] = quest.Reward;
			json["lookType"] = quest.LookType;
			json["keepCost"] = quest.KeepCost;
			return json;
		}

		// ---- Trading post: orders ----

		/// <summary>The order board; empty slots get customers.</summary>
		[Function("customers__getQuests")]
		private JToken GetQuests(JObject request)
		{
			Player.FillTradingCustomers(Now);
			return CustomersQuestList(new JObject());
		}

		private TradingCustomerState CustomersQuest(JObject request)
		{
			int id = Int(request, "questID");
			TradingCustomerState customer = Player.TradingCustomers.FirstOrDefault(c => c.ID == id);
			Require(customer != null, "no customer " + id);
			return customer;
		}

		/// <summary>
		/// Loads a waiting truck with the order: the items leave the stock and the truck drives off
		/// with the customer's money, to be collected on its return.
		/// </summary>
		[Function("customers__serveCustomer")]
		private JToken ServeCustomer(JObject request)
		{
			double now = Now;
			TradingCustomerState customer = CustomersQuest(request);
			if (customer.ReadyAt > now)
			{
				return Player.Warning("customerNotReady");
			}
			Player.ReturnLeasedTrucks(now);
			// A parked, emptied truck takes the order; a leased one only while its lease runs.
			TruckState truck = Player.SortedTrucks(now).FirstOrDefault(t => t.TransitEnd <= now && t.Money <= 0 && (t.ID == 1 || t.LeaseEnd > now));
			if (truck == null)
			{
				return Player.Warning("noTruckAvailable");
			}
			if (Player.Amount(customer.ItemID) < customer.Amount)
			{
				return Player.Warning("notEnoughItems");
			}
			JObject reply = new JObject();
			Player.ChangeItem(reply, customer.ItemID, -customer.Amount);
			truck.Money = customer.Money;
			truck.TransitEnd = now + PlayerState.TruckTransitTime;
			Player.TradingCustomersServed++;
			Player.ReplaceTradingCustomer(customer, now);
			CustomersQuestList(reply);
			CustomersTruckList(reply);
			return Player.Totals(reply);
		}

		/// <summary>Sends a customer away; a new one comes after the cooldown.</summary>
		[Function("customers__skipCustomer")]
		private JToken SkipCustomer(JObject request)
		{
			TradingCustomerState customer = CustomersQuest(request);
			Player.ReplaceTradingCustomer(customer, Now);
			return Player.Totals(CustomersQuestList(new JObject()));
		}

		[Function("customers__skipCustomerCooldown")]
		private JToken SkipCustomerCooldown(JObject request)
		{
			double now = Now;
			TradingCustomerState customer = CustomersQuest(request);
			if (customer.ReadyAt <= now)
			{
				return Player.Warning("customerReady");
			}
			if (!Player.Pay(0, PlayerState.SkipPrice(customer.ReadyAt - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			customer.ReadyAt = now;
			return Player.Totals(CustomersQuestList(new JObject()));
		}

		[Function("customers__buySlot")]
		private JToken BuyCustomerSlot(JObject request)
		{
			if (Player.TradingCustomerSlots >= PlayerState.MaxTradingCustomerSlots)
			{
				return Player.Warning("maxSlots");
			}
			if (!Player.Pay(0, Player.TradingSlotCost))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.TradingCustomerSlots++;
			Player.FillTradingCustomers(Now);
			return Player.Totals(CustomersQuestList(new JObject()));
		}

		// ---- Trading post: trucks ----

		[Function("customers__getTrucks")]
		private JToken GetTrucks(JObject request)
		{
			return CustomersTruckList(new JObject());
		}

		[Function("customers__getTruckPrices")]
		private JToken GetTruckPrices(JObject request)
		{
			return new JObject
			{
				{
					"leasingTypes", new JArray(PlayerState.TruckLeasingTypes.Select(l => new JObject
					{
						{ "id", l.ID }, { "truckID", l.TruckID }, { "duration", l.Duration }, { "cost", l.Cost }, { "discount", l.Discount }
					}))
				}
			};
		}

		/// <summary>Leases truck 2 or 3 for the leasing type's time, unless it is leased already.</summary>
		[Function("customers__rentTruck")]
		private JToken RentTruck(JObject request)
		{
			int id = Int(request, "id");
			TruckLeasingType leasing = PlayerState.TruckLeasingTypes.FirstOrDefault(l => l.ID == id);
			Require(leasing != null, "no leasing type " + id);
			double now = Now;
			Player.ReturnLeasedTrucks(now);
			if (Player.Trucks.Any(t => t.ID == leasing.TruckID))
			{
				return Player.Warning("truckAlreadyRented");
			}
			if (!Player.Pay(0, leasing.Cost))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.Trucks.Add(new TruckState { ID = leasing.TruckID, LeaseEnd = now + leasing.Duration });
			return Player.Totals(CustomersTruckList(new JObject()));
		}

		/// <summary>Takes the money from every truck back at the post.</summary>
		[Function("customers__getTruckMoney")]
		private JToken GetTruckMoney(JObject request)
		{
			double now = Now;
			int collected = 0;
			foreach (TruckState truck in Player.Trucks.Where(t => t.TransitEnd <= now && t.Money > 0))
			{
				collected += truck.Money;
				truck.Money = 0;
			}
			Player.Money += collected;
			JObject reply = new JObject { { "collectedMoney", collected } };
			CustomersTruckList(reply);
			return Player.Totals(reply);
		}

		/// <summary>Brings a truck on the road back at once, for coins by the time left.</summary>
		[Function("customers__bringBackTruck")]
		private JToken BringBackTruck(JObject request)
		{
			int id = Int(request, "truckID");
			TruckState truck = Player.Trucks.FirstOrDefault(t => t.ID == id);
			Require(truck != null, "no truck " + id);
			double now = Now;
			if (truck.TransitEnd <= now)
			{
				return Player.Warning("truckNotTravelling");
			}
			if (!Player.Pay(0, PlayerState.SkipPrice(truck.TransitEnd - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			truck.TransitEnd = now;
			return Player.Totals(CustomersTruckList(new JObject()));
		}

		// ---- Wholesale customer ----

		[Function("customers__getSpecialCustomer")]
		private JToken GetSpecialCustomer(JObject request)
		{
			return CustomersSpecial(new JObject());
		}

		private bool CustomersSpecialHere()
		{
			double now = Now;
			SpecialCustomerState customer = Player.CurrentSpecialCustomer(now);
			return Player.Level >= PlayerState.SpecialCustomerLevel && customer.ArriveAt <= now && now < customer.LeaveAt;
		}

		/// <summary>
		/// Delivers the wholesale order: expAmount of the reward is taken as experience (at the
		/// exchange ratio), the rest as money. The next customer comes after the cooldown.
		/// </summary>
		[Function("customers__serveSpecialCustomer")]
		private JToken ServeSpecialCustomer(JObject request)
		{
			int expAmount = Int(request, "expAmount");
			if (!CustomersSpecialHere())
			{
				return Player.Warning("customerNotHere");
			}
			SpecialCustomerState customer = Player.SpecialCustomer;
			Require(expAmount >= 0 && expAmount <= customer.Reward, "expAmount must lie within the reward");
			if (customer.Items.Any(i => Player.Amount(i.Key) < i.Value))
			{
				return Player.Warning("notEnoughItems");
			}
			JObject reply = new JObject();
			foreach (KeyValuePair<int, int> item in customer.Items)
			{
				Player.ChangeItem(reply, item.Key, -item.Value);
			}
			Player.Money += customer.Reward - expAmount;
			Player.AddPoints(reply, (int)Math.Round(expAmount * PlayerState.SpecialCustomerExchangeRatio));
			Player.NewSpecialCustomer(Now + PlayerState.SpecialCustomerCooldown);
			CustomersSpecial(reply);
			return Player.Totals(reply);
		}

		[Function("customers__skipSpecialCustomer")]
		private JToken SkipSpecialCustomer(JObject request)
		{
			if (!CustomersSpecialHere())
			{
				return Player.Warning("customerNotHere");
			}
			Player.NewSpecialCustomer(Now + PlayerState.SpecialCustomerCooldown);
			return Player.Totals(CustomersSpecial(new JObject()));
		}

		[Function("customers__skipSpecialCustomerCooldownPrice")]
		private JToken SkipSpecialCustomerCooldownPrice(JObject request)
		{
			double now = Now;
			SpecialCustomerState customer = Player.CurrentSpecialCustomer(now);
			if (customer.ArriveAt <= now)
			{
				return Player.Warning("customerHere");
			}
			return new JObject { { "price", PlayerState.SkipPrice(customer.ArriveAt - now) } };
		}

		/// <summary>The waiting customer comes at once, for coins by the time left.</summary>
		[Function("customers__skipSpecialCustomerCooldown")]
		private JToken SkipSpecialCustomerCooldown(JObject request)
		{
			double now = Now;
			SpecialCustomerState customer = Player.CurrentSpecialCustomer(now);
			if (customer.ArriveAt <= now)
			{
				return Player.Warning("customerHere");
			}
			if (!Player.Pay(0, PlayerState.SkipPrice(customer.ArriveAt - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			customer.ArriveAt = now;
			customer.LeaveAt = now + PlayerState.SpecialCustomerStay;
			return Player.Totals(CustomersSpecial(new JObject()));
		}

		/// <summary>The customer stays longer, for coins.</summary>
		[Function("customers__extendSpecialCustomer")]
		private JToken ExtendSpecialCustomer(JObject request)
		{
			if (!CustomersSpecialHere())
			{
				return Player.Warning("customerNotHere");
			}
			if (!Player.Pay(0, PlayerState.SpecialCustomerExtendPrice))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.SpecialCustomer.LeaveAt += PlayerState.SpecialCustomerExtendTime;
			return Player.Totals(CustomersSpecial(new JObject()));
		}

		// ---- Park visitors ----

		[Function("customers__getCircusCustomers")]
		private JToken GetCircusCustomers(JObject request)
		{
			double now = Now;
			Player.ArriveCircusCustomers(now);
			return new JObject
			{
				{
					"customers", new JArray(Player.CircusCustomers.Select(c => new JObject
					{
						{ "id", c.ID },
						{ "model", c.Model },
						{ "item", new JObject { { "item", c.ItemID }, { "amount", c.Amount } } },
						{ "money", c.Money },
						{ "points", c.Points }
					}))
				},
				{ "nextCustomerIn", Player.NextCircusCustomerAt - now }
			};
		}

		private CircusCustomerState CustomersCircusCustomer(JObject request)
		{
			int id = Int(request, "customerID");
			return Player.CircusCustomers.FirstOrDefault(c => c.ID == id);
		}

		private JObject CustomersServeCircus(JObject reply, CircusCustomerState customer)
		{
			Player.Money += customer.Money;
			Player.AddPoints(reply, customer.Points);
			Player.CircusCustomers.Remove(customer);
			Player.CircusCustomersServed++;
			reply["customerID"] = customer.ID;
			return Player.Totals(reply);
		}

		/// <summary>
		/// Hands the visitor the item; without it the refusal carries the coins for serving at
		/// once.
		/// </summary>
		[Function("customers__serveCircusCustomer")]
		private JToken ServeCircusCustomer(JObject request)
		{
			CircusCustomerState customer = CustomersCircusCustomer(request);
			if (customer == null)
			{
				return Player.Warning("customerGone");
			}
			if (Player.Amount(customer.ItemID) < customer.Amount)
			{
				JObject warning = Player.Warning("notEnoughItems");
				warning["customerID"] = customer.ID;
				warning["price"] = PlayerState.CircusServePrice(customer);
				return warning;
			}
			JObject reply = new JObject();
			Player.ChangeItem(reply, customer.ItemID, -customer.Amount);
			return CustomersServeCircus(reply, customer);
		}

		[Function("customers__serveCircusCustomerWithCoins")]
		private JToken ServeCircusCustomerWithCoins(JObject request)
		{
			CircusCustomerState customer = CustomersCircusCustomer(request);
			if (customer == null)
			{
				return Player.Warning("customerGone");
			}
			if (!Player.Pay(0, PlayerState.CircusServePrice(customer)))
			{
				return Player.Warning("notEnoughCoins");
			}
			return CustomersServeCircus(new JObject(), customer);
		}

		[Function("customers__getConfettiVisitors")]
		private JToken GetConfettiVisitors(JObject request)
		{
			double now = Now;
			Player.ArriveConfettiVisitors(now);
			return new JObject
			{
				{ "visitors", new JArray(Player.ConfettiVisitors.Select(v => new JObject { { "id", v.ID }, { "model", v.Model } })) },
				{ "nextVisitorIn", Player.NextConfettiVisitorAt - now }
			};
		}

		/// <summary>The visitor hands over the confetti and goes.</summary>
		[Function("customers__clickConfettiVisitor")]
		private JToken ClickConfettiVisitor(JObject request)
		{
			int id = Int(request, "id");
			ConfettiVisitorState visitor = Player.ConfettiVisitors.FirstOrDefault(v => v.ID == id);
			if (visitor == null)
			{
				return Player.Warning("visitorGone");
			}
			Player.ConfettiVisitors.Remove(visitor);
			Player.ConfettiCollected += visitor.Confetti;
			return Player.Totals(new JObject { { "id", visitor.ID }, { "confetti", visitor.Confetti }, { "confettiHave", Player.ConfettiCollected } });
		}

		// ---- Trader ----

		/// <summary>The open order (none once received), with the trader's level and goods.</summary>
		[Function("trader__getTradings")]
		private JToken GetTradings(JObject request)
		{
			JObject reply = new JObject
			{
				{ "traderLevel", PlayerState.TraderLevel },
				{
					"traderItems", new JArray(PlayerState.TraderItems().Select(i => new JObject
					{
						{ "id", i.ID }, { "category", i.Category }, { "money", i.Money }, { "coins", i.Coins }, { "amountMin", i.AmountMin }, { "amountMax", i.AmountMax }
					}))
				}
			};
			if (Player.TraderOrder != null && !Player.TraderOrder.Received)
			{
				reply["trading"] = CustomersTrading(Player.TraderOrder);
			}
			return reply;
		}

		/// <summary>Orders goods: paid now, delivered after the order's time.</summary>
		[Function("trader__buyItems")]
		private JToken BuyTraderItems(JObject request)
		{
			JArray items = request["items"] as JArray;
			Require(items != null, "items must be a list");
			if (Player.Level < PlayerState.TraderLevel)
			{
				return Player.Warning("levelTooLow");
			}
			if (Player.TraderOrder != null && !Player.TraderOrder.Received)
			{
				return Player.Warning("tradingRunning");
			}
			List<TraderItemConfig> config = PlayerState.TraderItems();
			List<KeyValuePair<int, int>> order = new List<KeyValuePair<int, int>>();
			int money = 0;
			int coins = 0;
			foreach (JObject entry in items.OfType<JObject>())
			{
				int itemID = Int(entry, "itemId");
				int amount = Int(entry, "amount");
				TraderItemConfig item = config.FirstOrDefault(c => c.ID == itemID);
				Require(item != null, "the trader has no item " + itemID);
				Require(amount >= item.AmountMin && amount <= item.AmountMax && order.All(o => o.Key != itemID), "bad amount of item " + itemID);
				order.Add(new KeyValuePair<int, int>(itemID, amount));
				money += item.Money * amount;
				coins += item.Coins * amount;
			}
			if (order.Count == 0)
			{
				return Player.Warning("noItems");
			}
			if (Player.Money < money)
			{
				return Player.Warning("notEnoughMoney");
			}
			if (!Player.Pay(money, coins))
			{
				return Player.Warning("notEnoughCoins");
			}
			int duration = PlayerState.TraderDuration(order.Sum(o => o.Value));
			Player.TraderOrder = new TraderOrderState { ID = Player.NextCustomersID(), Items = order, Duration = duration, ReadyAt = Now + duration };
			return Player.Totals(new JObject { { "success", true }, { "trading", CustomersTrading(Player.TraderOrder) } });
		}

		private TraderOrderState CustomersOpenOrder(JObject request)
		{
			int id = Int(request, "tradingId");
			TraderOrderState order = Player.TraderOrder;
			Require(order != null && order.ID == id && !order.Received, "no open trading " + id);
			return order;
		}

		private JObject CustomersDeliver(TraderOrderState order)
		{
			JObject reply = new JObject();
			foreach (KeyValuePair<int, int> item in order.Items)
			{
				Player.ChangeItem(reply, item.Key, item.Value);
			}
			order.Received = true;
			reply["trading"] = CustomersTrading(order);
			return Player.Totals(reply);
		}

		[Function("trader__getSkipPrice")]
		private JToken GetTraderSkipPrice(JObject request)
		{
			TraderOrderState order = CustomersOpenOrder(request);
			double now = Now;
			if (order.ReadyAt <= now)
			{
				return Player.Warning("tradingReady");
			}
			return new JObject { { "price", PlayerState.SkipPrice(order.ReadyAt - now) } };
		}

		/// <summary>Delivers the order at once, for coins by the time left.</summary>
		[Function("trader__skipWaitingTime")]
		private JToken SkipTraderWaitingTime(JObject request)
		{
			TraderOrderState order = CustomersOpenOrder(request);
			double now = Now;
			if (order.ReadyAt <= now)
			{
				return Player.Warning("tradingReady");
			}
			if (!Player.Pay(0, PlayerState.SkipPrice(order.ReadyAt - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			order.ReadyAt = now;
			return CustomersDeliver(order);
		}

		[Function("trader__receiveItems")]
		private JToken ReceiveTraderItems(JObject request)
		{
			TraderOrderState order = CustomersOpenOrder(request);
			if (order.ReadyAt > Now)
			{
				return Player.Warning("tradingNotReady");
			}
			return CustomersDeliver(order);
		}

		// ---- Tasks ----

		[Function("task__getCurrentTasks")]
		private JToken GetCurrentTasks(JObject request)
		{
			Player.FillTasks(Now);
			return CustomersTaskList(new JObject());
		}

		private TaskState CustomersTask(JObject request)
		{
			int id = Int(request, "taskID");
			TaskState task = Player.Tasks.FirstOrDefault(t => t.ID == id);
			Require(task != null, "no task " + id);
			return task;
		}

		/// <summary>
		/// A reached task pays its reward (experience -1, money -2, coins -3, else an item); a
		/// produce task takes its items. The character comes back with a new task later.
		/// </summary>
		[Function("task__finishTask")]
		private JToken FinishTask(JObject request)
		{
			TaskState task = CustomersTask(request);
			double now = Now;
			if (task.ReadyAt > now)
			{
				return Player.Warning("taskNotReady");
			}
			if (Player.TaskProgress(task) < task.Goal)
			{
				return Player.Warning("taskNotFinished");
			}
			JObject reply = new JObject();
			if (task.Type == "Produce")
			{
				Player.ChangeItem(reply, task.TargetID, -task.Goal);
			}
			Player.TasksCompleted++;
			switch (task.RewardID)
			{
				case -1:
					Player.AddPoints(reply, task.RewardAmount);
					break;
				case -2:
					Player.Money += task.RewardAmount;
					break;
				case -3:
					Player.Coins += task.RewardAmount;
					break;
				default:
					Player.ChangeItem(reply, task.RewardID, task.RewardAmount);
					break;
			}
			Player.Tasks[Player.Tasks.IndexOf(task)] = Player.NewTask(task.CharacterID, now + PlayerState.TaskCooldown);
			CustomersTaskList(reply);
			return Player.Totals(reply);
		}

		[Function("task__getTaskTimerCost")]
		private JToken GetTaskTimerCost(JObject request)
		{
			TaskState task = CustomersTask(request);
			double now = Now;
			if (task.ReadyAt <= now)
			{
				return Player.Warning("taskReady");
			}
			return new JObject { { "taskID", task.ID }, { "cost", PlayerState.SkipPrice(task.ReadyAt - now) } };
		}

		[Function("task__skipTaskTimer")]
		private JToken SkipTaskTimer(JObject request)
		{
			TaskState task = CustomersTask(request);
			double now = Now;
			if (task.ReadyAt <= now)
			{
				return Player.Warning("taskReady");
			}
			if (!Player.Pay(0, PlayerState.SkipPrice(task.ReadyAt - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			task.ReadyAt = now;
			return Player.Totals(CustomersTaskList(new JObject()));
		}

		/// <summary>Cancels a task; the character comes back with another later.</summary>
		[Function("task__skipTask")]
		private JToken SkipTask(JObject request)
		{
			TaskState task = CustomersTask(request);
			if (task.IsTutorial)
			{
				return Player.Warning("tutorialTask");
			}
			Player.Tasks[Player.Tasks.IndexOf(task)] = Player.NewTask(task.CharacterID, Now + PlayerState.TaskCooldown);
			return Player.Totals(CustomersTaskList(new JObject()));
		}

		// ---- Story quests ----

		[Function("task__storyOverview")]
		private JToken StoryOverview(JObject request)
		{
			Player.UpdateStoryQuests();
			JArray quests = new JArray();
			foreach (StoryQuestState record in Player.StoryQuestRecords)
			{
				StoryQuestConfig config = PlayerState.StoryQuests.First(q => q.QuestID == record.QuestID);
				quests.Add(new JObject
				{
					{ "id", record.ID },
					{ "questID", record.QuestID },
					{ "finished", record.Finished },
					{ "rewarded", record.Rewarded },
					{
						"elements", new JArray(config.Goals.Select(g => new JObject
						{
							{ "id", g.ID }, { "type", g.Type }, { "amountNeeded", g.Amount }, { "amountHave", Player.StoryGoalHave(g) }
						}))
					},
					{ "rewardItems", CustomersItems(config.RewardItems) },
					{ "rewardMoney", config.RewardMoney },
					{ "rewardDiamonds", config.RewardCoins },
					{ "rewardExp", config.RewardExp }
				});
			}
			return new JObject { { "quests", quests } };
		}

		/// <summary>Pays a finished quest's reward once; the reply names the quest by its questID.</summary>
		[Function("task__storyClaimReward")]
		private JToken StoryClaimReward(JObject request)
		{
			int id = Int(request, "id");
			StoryQuestState record = Player.StoryQuestRecords.FirstOrDefault(r => r.ID == id);
			Require(record != null, "no story quest " + id);
			if (!record.Finished)
			{
				return Player.Warning("questNotFinished");
			}
			if (record.Rewarded)
			{
				return Player.Warning("questRewarded");
			}
			StoryQuestConfig config = PlayerState.StoryQuests.First(q => q.QuestID == record.QuestID);
			JObject reply = new JObject { { "questID", record.QuestID } };
			foreach (KeyValuePair<int, int> item in config.RewardItems)
			{
				Player.ChangeItem(reply, item.Key, item.Value);
			}
			Player.Money += config.RewardMoney;
			Player.Coins += config.RewardCoins;
			Player.AddPoints(reply, config.RewardExp);
			record.Rewarded = true;
			return Player.Totals(reply);
		}

		// ---- Pets and wildlife quests ----

		/// <summary>The pets and what they earned since the last look.</summary>
		[Function("wildlife__petStatus")]
		private JToken PetStatus(JObject request)
		{
			int paid = Player.PayPets(Now);
			JObject reply = new JObject
			{
				{ "pets", new JArray(Player.Pets.Select(CustomersPet)) },
				{
					"config", new JArray(PlayerState.PetConfigs.Select(c => new JObject
					{
						{ "type", c.Type }, { "moneyAmount", c.MoneyAmount }, { "moneyInterval", c.MoneyInterval }, { "renameCost", c.RenameCost }
					}))
				},
				{ "petMoney", paid }
			};
			return Player.Totals(reply);
		}

		private JToken CustomersWakeUp(JObject request, string type)
		{
			int id = Int(request, "id");
			PetState pet = Player.Pets.FirstOrDefault(p => p.ID == id && p.Type == type);
			Require(pet != null, "no " + type + " " + id);
			double now = Now;
			if (pet.AwakeUntil > now)
			{
				return Player.Warning("petAwake");
			}
			int paid = Player.PayPets(now);
			pet.AwakeUntil = now + PlayerState.PetAwakeTime;
			pet.LastPayout = now;
			return Player.Totals(new JObject { { "pet", CustomersPet(pet) }, { "petMoney", paid } });
		}

		[Function("wildlife__wakeUpKitten")]
		private JToken WakeUpKitten(JObject request)
		{
			return CustomersWakeUp(request, "cat");
		}

		[Function("wildlife__wakeUpDog")]
		private JToken WakeUpDog(JObject request)
		{
			return CustomersWakeUp(request, "dog");
		}

		[Function("wildlife__renamePet")]
		private JToken RenamePet(JObject request)
		{
			string type = Text(request, "type");
			int id = Int(request, "petID");
			string name = Text(request, "name").Trim();
			PetState pet = Player.Pets.FirstOrDefault(p => p.ID == id && p.Type == type);
			Require(pet != null, "no " + type + " " + id);
			Require(name.Length > 0 && name.Length <= 20, "a name has 1 to 20 characters");
			if (!Player.Pay(0, PlayerState.PetConfigOf(type).RenameCost))
			{
				return Player.Warning("notEnoughCoins");
			}
			pet.Name = name;
			return Player.Totals(new JObject { { "type", type }, { "petID", pet.ID }, { "name", name } });
		}

		[Function("wildlife__getQuest")]
		private JToken GetWildlifeQuest(JObject request)
		{
			return new JObject { { "quest", CustomersWildlifeQuest(Player.CurrentWildlifeQuest(Now)) } };
		}

		/// <summary>
		/// The animal shows up: its reward (money or experience by the player's level), its look
		/// and the coins to keep it, dearer with each pet of its kind.
		/// </summary>
		private JToken CustomersStartQuest(string type)
		{
			double now = Now;
			WildlifeQuestState quest = Player.CurrentWildlifeQuest(now);
			if (quest.Type != type)
			{
				return Player.Warning("wrongQuest");
			}
			if (quest.ReadyAt > now)
			{
				return Player.Warning("questNotReady");
			}
			if (!quest.Running)
			{
				quest.Running = true;
				quest.IsMoneyReward = Player.CustomersRandom.Next(2) == 0;
				quest.Reward = quest.IsMoneyReward ? 50 * Player.Level : 10 * Player.Level;
				quest.LookType = Player.CustomersRandom.Next(3);
				quest.KeepCost = 5 + 5 * Player.Pets.Count(p => p.Type == type);
			}
			return CustomersQuestReward(new JObject { { "type", type } }, quest);
		}

		[Function("wildlife__startCatQuest")]
		private JToken StartCatQuest(JObject request)
		{
			return CustomersStartQuest("cat");
		}

		[Function("wildlife__startDogQuest")]
		private JToken StartDogQuest(JObject request)
		{
			return CustomersStartQuest("dog");
		}

		/// <summary>
		/// Keeps the animal as a named pet (for the keep cost) or takes the reward; then the other
		/// kind of animal comes after the cooldown.
		/// </summary>
		private JToken CustomersFinishQuest(JObject request, string type)
		{
			string choice = Text(request, "choice");
			Require(choice == "keep" || choice == "reward", "choice is keep or reward");
			double now = Now;
			WildlifeQuestState quest = Player.CurrentWildlifeQuest(now);
			if (quest.Type != type || !quest.Running)
			{
				return Player.Warning("questNotRunning");
			}
			JObject reply = new JObject();
			if (choice == "keep")
			{
				string name = Text(request, "name").Trim();
				Require(name.Length <= 20, "a name has at most 20 characters");
				if (!Player.Pay(0, quest.KeepCost))
				{
					return Player.Warning("notEnoughCoins");
				}
				PetState pet = new PetState { ID = Player.NextCustomersID(), Type = type, LookType = quest.LookType, AwakeUntil = now + PlayerState.PetAwakeTime, LastPayout = now };
				pet.Name = name.Length > 0 ? name : char.ToUpperInvariant(type[0]) + type.Substring(1) + " " + (Player.Pets.Count(p => p.Type == type) + 1);
				Player.Pets.Add(pet);
				reply["pet"] = CustomersPet(pet);
			}
			else if (quest.IsMoneyReward)
			{
				Player.Money += quest.Reward;
			}
			else
			{
				Player.AddPoints(reply, quest.Reward);
			}
			Player.WildlifeQuest = new WildlifeQuestState { Type = type == "cat" ? "dog" : "cat", ReadyAt = now + PlayerState.WildlifeQuestCooldown };
			reply["quest"] = CustomersWildlifeQuest(Player.WildlifeQuest);
			return Player.Totals(reply);
		}

		[Function("wildlife__finishCatQuest")]
		private JToken FinishCatQuest(JObject request)
		{
			return CustomersFinishQuest(request, "cat");
		}

		[Function("wildlife__finishDogQuest")]
		private JToken FinishDogQuest(JObject request)
		{
			return CustomersFinishQuest(request, "dog");
		}
	}
}
