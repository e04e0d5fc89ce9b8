/*
 * Each test seeds the server's PlayerState before game.Load(), then drives the game through
 * building clicks, window handlers or manager requests, waits with game.Until and checks that
 * client and server figures agree. The figures start from what the refusal tests show after load:
 * 500 money, 20 coins and 4 of item 2. Refusal tests call the manager request directly, past the
 * disabled button, so the server's own check runs; Refused then waits for its warning popup. Wait
 * runs frames at one game second for the long truck and trader trips. Field reads private UI
 * fields by reflection, and TaskBar and LeaseRows shorten scene lists to what the server sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The customers' jobs, played through the running game: the trading post's orders and trucks,
/// the wholesale customer, the park visitors, the trader, the tasks, the story quests and the pets.
/// </summary>
public class CustomersJobTests
{
	[Fact]
	public void AnOrderLeavesOnTheTruckAndItsMoneyIsCollectedWhenTheTruckIsBack()
	{
		// The using block disposes the run even when an assert throws.
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			// An order for 3 of item 2, worth 40 money, against the 4 in stock at load.
			server.TradingCustomers.Add(new TradingCustomerState { ID = server.NextCustomersID(), ItemID = 2, Amount = 3, Money = 40 });
			Assert.True(game.Load());
			GUICustomer window = OpenOrderBoard(game);
			Elements(window)[0].OnClickActiveSlot();
			window.OnClickDeliver();
			// The truck counts as gone once its transit time is positive. By then 4 minus 3 leaves
			// 1 of item 2 on both sides, while the 40 money rides on the truck.
			Assert.True(game.Until(() => TradingManager.Trucks[0].TransitDuration > 0f, 10f));
			Assert.Equal(1, ProductionManager.GetItemAmount(2));
			Assert.Equal(server.Amount(2), ProductionManager.GetItemAmount(2));
			Assert.Equal(40, TradingManager.Trucks[0].Money);
			Assert.True(TradingManager.Customers[0].Duration > 0f);

			// Wait runs at one second a frame, so the full transit time passes quickly.
			Assert.True(Wait(game, () => TradingManager.Trucks[0].TransitDuration <= 0f, PlayerState.TruckTransitTime));
			// Clicking the trading post after the truck is back collects its money: 500 plus 40
			// gives 540, matched by the server.
			BuildingTradingPost.Instance.ClickAction(false);
			Assert.True(game.Until(() => TradingManager.Trucks[0].Money == 0, 10f));
			Assert.Equal(540, GameManager.Player.Money);
			Assert.Equal(server.Money, GameManager.Player.Money);
		}
	}

	[Fact]
	public void ALeasedTruckJoinsTheFleetForItsCoins()
	{
		using (GameRun game = new GameRun())
		{
			GUILeaseTruck lease = GameManager.GetGUIElement<GUILeaseTruck>();
			// The rows are trimmed before Load, before the lease window is first opened.
			UIButton oneDay = LeaseRows(lease);
			Assert.True(game.Load());
			GUICustomer window = OpenOrderBoard(game);
			window.OnClickLeaseTruck();
			Assert.True(lease.IsOpen);
			// OnClickLease reads UIButton.current to tell which row was pressed, so it is set to
			// the one-day row around the call and cleared after.
			UIButton.current = oneDay;
			lease.OnClickLease();
			UIButton.current = null;
			Assert.True(game.Until(() => TradingManager.Trucks.Count == 2, 10f));
			TradingManager.Truck truck = TradingManager.Trucks.Single(t => t.ID == 2);
			// One day is 86400 seconds; the lower bound allows for the time passed while the lease
			// is answered.
			Assert.InRange(truck.LeasingDuration, 86000f, 86400f);
			Assert.NotNull(truck.Object);
			// Coins fall from 20 to 10 for the one-day lease.
			Assert.Equal(10, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.Contains(game.Server.Player.Trucks, t => t.ID == 2);
		}
	}

	[Fact]
	public void TheWholesaleCustomerTakesTheGoodsAndPaysTheReward()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			// Points are set exactly to the LevelThresholds entry at SpecialCustomerLevel - 1, so
			// the wholesale customer is just allowed to come.
			server.Points = PlayerState.LevelThresholds[PlayerState.SpecialCustomerLevel - 1];
			// Asks for 4 of item 1 and 2 of item 2 for a reward of 120 money, and leaves an hour
			// after the server's clock.
			server.SpecialCustomer = new SpecialCustomerState { Items = { new KeyValuePair<int, int>(1, 4), new KeyValuePair<int, int>(2, 2) }, Reward = 120, LeaveAt = game.Server.Clock() + 3600 };
			Assert.True(game.Load());
			Assert.Equal(2, WholesaleCustomerManager.RequestedItems.Count);
			BuildingWholesaleCustomer.Instance.ClickAction(false);
			GUIWholesaleCustomer window = GameManager.GetGUIElement<GUIWholesaleCustomer>();
			Assert.True(game.Until(() => window.IsOpen, 5f));
			// Deliver is enabled because the stock covers both requested items.
			Assert.True(Field<UIButton>(window, "buttonDeliver").isEnabled);
			window.OnClickDeliver();
			Assert.True(game.Until(() => WholesaleCustomerManager.StartTime > 0f, 10f));
			// 500 plus the 120 reward gives 620; item 1 drops by the four delivered, to 2.
			Assert.Equal(620, GameManager.Player.Money);
			Assert.Equal(server.Money, GameManager.Player.Money);
			Assert.Equal(2, ProductionManager.GetItemAmount(1));
			Assert.Equal(server.Amount(2), ProductionManager.GetItemAmount(2));
			// The ship sets off with the goods.
			Assert.NotEqual(Ship.ShipState.Idle, Ship.instance.shipState);
		}
	}

	[Fact]
	public void BelowItsLevelNoWholesaleCustomerComesAndTheTradingPostOpensTheOrderBoard()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			// Every wanted item is stocked with 20, so only the missing level can keep the
			// wholesale customer away.
			server.WantedItems().ForEach(i => server.Stock[i.ID] = 20);
			Assert.True(game.Load());
			Assert.Empty(WholesaleCustomerManager.RequestedItems);
			OpenOrderBoard(game);
			// Below that level the trading post opens the order board itself, and no teaser popup
			// is shown.
			Assert.False(GameManager.GetGUIElement<GUITeaserPopup>().IsOpen);
		}
	}

	[Fact]
	public void AParkVisitorIsServedAndAConfettiVisitorHandsOverConfetti()
	{
		// NoVisitorsYet runs before the game starts, so the visitor lists begin empty.
		using (GameRun game = new GameRun(NoVisitorsYet))
		{
			PlayerState server = game.Server.Player;
			// Wants 2 of item 1 for 15 money and 4 points.
			CircusCustomerState wish = new CircusCustomerState { ID = server.NextCustomersID(), ItemID = 1, Amount = 2, Money = 15, Points = 4 };
			server.CircusCustomers.Add(wish);
			Assert.True(game.Load());
			// Waiting for a confetti visitor also gives the visitor list time to fill.
			Assert.True(game.Until(() => VisitorManager.activeConfettiCharacter.Any(c => c != null), 5f));
			BuildingCharacter visitor = VisitorManager.activeCharacter.Single(c => c != null && c.CharacterID == wish.ID);
			visitor.ClickAction(true);
			// A served visitor is disabled; money goes from 500 to 515 and the wish leaves the
			// server's list.
			Assert.True(game.Until(() => !visitor.IsEnabled, 10f));
			Assert.Equal(515, GameManager.Player.Money);
			Assert.Equal(server.Money, GameManager.Player.Money);
			Assert.Equal(server.Amount(1), ProductionManager.GetItemAmount(1));
			Assert.DoesNotContain(wish, server.CircusCustomers);

			BuildingCharacter confetti = VisitorManager.activeConfettiCharacter.First(c => c != null);
			confetti.ClickAction(true);
			Assert.True(game.Until(() => !confetti.IsEnabled, 10f));
			Assert.True(server.ConfettiCollected > 0);
			// The confetti counted on the server matches the fountain's count in the client.
			Assert.Equal(server.ConfettiCollected, ConfettiManager.Instance.ConfettiHave);
		}
	}

	[Fact]
	public void GoodsBoughtFromTheTraderArriveAfterTheirTime()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			server.Points = PlayerState.LevelThresholds[PlayerState.TraderLevel - 1];
			Assert.True(game.Load());
			GUITraderMenu menu = OpenTrader(game);
			// Puts item 4 in the cart together with the trader's config entry for it.
			menu.AddToCart(ProductionManager.GetItem(4), TradingManager.TraderConfigItems.Single(i => i.ID == 4));
			menu.OnClickBuyNow();
			GameManager.GetGUIElement<GUITraderBuyNow>().OnClickBuyNow();
			Assert.True(game.Until(() => TradingManager.CurrentTrading != null, 10f));
			// 500 falling to 485 means this purchase cost 15.
			Assert.Equal(485, GameManager.Player.Money);
			Assert.Equal(server.Money, GameManager.Player.Money);
			Assert.True(BuildingTrader.Instance.TimerPinActive());

			// Waits through TraderDuration(1) plus two seconds, at one second a frame, until the
			// finished pin shows.
			Assert.True(Wait(game, () => BuildingTrader.Instance.FinishedPinActive(), PlayerState.TraderDuration(1) + 2));
			// Clicking the finished trader hands over the goods, clears CurrentTrading and marks
			// the server's order as received.
			BuildingTrader.Instance.ClickAction(false);
			Assert.True(game.Until(() => TradingManager.CurrentTrading == null, 10f));
			Assert.True(server.TraderOrder.Received);
			Assert.Equal(1, ProductionManager.GetItemAmount(4));
			Assert.Equal(server.Amount(4), ProductionManager.GetItemAmount(4));
			Assert.False(BuildingTrader.Instance.FinishedPinActive());
		}
	}

	[Fact]
	public void AFinishedTaskPaysItsRewardAndTheCharacterComesBackLater()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			// Produce 3 of item 2 with 4 in stock, so the task can be finished. The reward of 50
			// shows up below as money.
			TaskState task = new TaskState { ID = server.NextCustomersID(), CharacterID = 0, Type = "Produce", TargetID = 2, Goal = 3, RewardID = -2, RewardAmount = 50 };
			server.Tasks.Add(task);
			TaskBar();
			Assert.True(game.Load());
			GUITaskMenu menu = OpenTask(task.ID);
			Assert.True(Field<UIButton>(menu, "buttonFinishTask").gameObject.activeSelf);
			menu.OnClickFinish();
			// Finishing takes the 3 items (4 to 1) and pays 50 (500 to 550).
			Assert.True(game.Until(() => TaskManager.Tasks.All(t => t.ID != task.ID), 10f));
			Assert.Equal(550, GameManager.Player.Money);
			Assert.Equal(server.Money, GameManager.Player.Money);
			Assert.Equal(1, ProductionManager.GetItemAmount(2));
			Assert.Equal(server.Amount(2), ProductionManager.GetItemAmount(2));
			// Character 0 gets a new task whose StartTime is already running.
			Assert.True(TaskManager.Tasks.Single(t => t.CharacterID == 0).StartTime > 0f);
			Assert.False(menu.IsOpen);
		}
	}

	[Fact]
	public void TheQuestLogShowsTheQuestsGoalsAndRewards()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// The quest button is a private field of the scene's StoryQuestManager.
			GUIStoryQuestButton button = Field<GUIStoryQuestButton>(UnityEngine.Object.FindObjectOfType<StoryQuestManager>(), "storyQuestButton");
			Assert.True(button.gameObject.activeSelf);
			button.OnClickOpen();
			GUIStoryQuest log = GameManager.GetGUIElement<GUIStoryQuest>();
			Assert.True(game.Until(() => log.IsOpen, 5f));
			StoryQuestManager.StoryQuest quest = StoryQuestManager.ActualStoryQuests.Single(q => q.QuestID == 1);
			// Each goal label reads have/needed, with have capped at needed; for example, 7 of 5
			// shows 5/5.
			Assert.Equal(quest.Elements.Select(e => Math.Min(e.AmountHave, e.AmountNeeded) + "/" + e.AmountNeeded), Field<UIGrid>(log, "storyElementDisplay").GetComponentsInChildren<GUIStoryElement>().Select(e => e.labelCount.text));
			// The reward labels read 200 and 20, in the grid's order.
			Assert.Equal(new[] { "200", "20" }, Field<UIGrid>(log, "rewardDisplay").GetComponentsInChildren<GUIItemCount>().Select(r => r.labelCount.text));
			// No errors were logged while the log was built.
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AFinishedStoryQuestPaysItsRewardOnce()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			// Level LevelThresholds[1] with 5 of item 4 and 10 of item 2 completes quest 2 as soon
			// as the game loads.
			server.Points = PlayerState.LevelThresholds[1];
			server.Stock[4] = 5;
			server.Stock[2] = 10;
			Assert.True(game.Load());
			GUIStoryQuestCompleted popup = GameManager.GetGUIElement<GUIStoryQuestCompleted>();
			Assert.True(game.Until(() => popup.IsOpen, 10f));
			Assert.True(StoryQuestManager.ActualStoryQuests.Single(q => q.QuestID == 2).Rewarded);
			// Coins go from 20 to 22 and 4 of item 20 are added, on client and server alike.
			Assert.Equal(22, GameManager.Player.Coins);
			Assert.Equal(server.Coins, GameManager.Player.Coins);
			Assert.Equal(4, ProductionManager.GetItemAmount(20));
			Assert.Equal(server.Amount(20), ProductionManager.GetItemAmount(20));
			Assert.Equal(server.Points, GameManager.Player.Experience);

			popup.Close();
			// Runs two seconds with a condition that never holds, so any repeated claim has time
			// to reach the server.
			game.Until(() => false, 2f);
			// The claim call is made only once, also after the popup closes.
			Assert.Equal(1, game.Server.Calls.Count(c => c == "task__storyClaimReward"));
		}
	}

	[Fact]
	public void AWildlifeQuestAnimalIsKeptAsANamedPet()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			Assert.True(game.Load());
			// A running wildlife quest puts an animal without a PetID into the scene.
			Assert.True(game.Until(() => WildlifeQuestManager.ActualWildlifeQuest.IsRunning, 5f));
			AmbientAnimalPet animal = UnityEngine.Object.FindObjectsOfType<AmbientAnimalPet>().Single(a => !a.PetID.HasValue);
			animal.Action();
			GUIWildlifeQuestPetFinish finish = GameManager.GetGUIElement<GUIWildlifeQuestPetFinish>();
			Assert.True(finish.IsOpen);
			// Keeping the animal leads to the naming window, whose private input field receives
			// the name.
			finish.OnClickKeepAnimal();
			GUIWildlifeQuestPetName naming = GameManager.GetGUIElement<GUIWildlifeQuestPetName>();
			Field<UIInput>(naming, "inputName").value = "Tiger";
			naming.OnClickAccept();
			Assert.True(game.Until(() => WildlifeQuestManager.ActualPets.Count == 1, 10f));
			Assert.Equal("Tiger", WildlifeQuestManager.ActualPets[0].Name);
			Assert.Equal("Tiger", server.Pets.Single().Name);
			// Coins fall from 20 to 15 when the pet is kept.
			Assert.Equal(15, GameManager.Player.Coins);
			Assert.Equal(server.Coins, GameManager.Player.Coins);
			// The next wildlife quest is a dog quest with its timer started.
			Assert.Equal(WildlifeQuestManager.WildlifeQuestType.Dog, WildlifeQuestManager.ActualWildlifeQuest.Type);
			Assert.True(WildlifeQuestManager.ActualWildlifeQuest.StartTime > 0f);
			// The quest animal is destroyed within a second, which Unity's == null reports; only
			// the named pet's animal stays.
			Assert.True(game.Until(() => animal == null, 1f));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<AmbientAnimalPet>(), a => a.PetID.HasValue);
		}
	}

	[Fact]
	public void APetsDugUpMoneyIsPaidAndASleepingPetWakesOnAClick()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			double now = game.Server.Clock();
			// Asleep since a minute ago, with the last payout two 900-second periods before that.
			server.Pets.Add(new PetState { ID = server.NextCustomersID(), Type = "dog", Name = "Rex", AwakeUntil = now - 60, LastPayout = now - 60 - 2 * 900 });
			Assert.True(game.Load());
			// The dug-up money is paid during load: 500 becomes 516 on both sides.
			Assert.Equal(516, GameManager.Player.Money);
			Assert.Equal(server.Money, GameManager.Player.Money);
			WildlifeQuestManager.Pet pet = WildlifeQuestManager.ActualPets.Single();
			// A SleepTime at or below zero is the sleeping state; clicking the dog raises it above
			// zero.
			Assert.True(pet.SleepTime <= 0f);

			AmbientAnimalPet dog = UnityEngine.Object.FindObjectsOfType<AmbientAnimalPet>().Single(a => a.PetID == pet.ID);
			dog.Action();
			Assert.True(game.Until(() => WildlifeQuestManager.ActualPets.Single().SleepTime > 0f, 10f));
			// The server moves AwakeUntil past its clock and pays nothing more for the click.
			Assert.True(server.Pets.Single().AwakeUntil > game.Server.Clock());
			Assert.Equal(server.Money, GameManager.Player.Money);
		}
	}

	// ---- Refusals ----

	[Fact]
	public void AnOrderWithoutTheItemsCannotBeDeliveredAndTheServerRefusesIt()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			// Asks for 9 of item 2 with only 4 in stock.
			server.TradingCustomers.Add(new TradingCustomerState { ID = server.NextCustomersID(), ItemID = 2, Amount = 9, Money = 80 });
			Assert.True(game.Load());
			GUICustomer window = OpenOrderBoard(game);
			GUICustomerElement order = Elements(window)[0];
			order.OnClickActiveSlot();
			// Runs half a second so the selection is processed before the checks.
			game.Until(() => false, 0.5f);
			Assert.False(order.HasEnoughItems);
			Assert.False(Field<UIButton>(window, "buttonDeliverCustomer").isEnabled);

			// The request goes straight to TradingManager, past the disabled button, so the
			// server's own check refuses it with the notEnoughItems warning.
			Assert.True(Refused(game, "notEnoughItems", () => TradingManager.ServeCustomerRequest(order.Data)));
			Assert.Equal(4, server.Amount(2));
			Assert.Equal(4, ProductionManager.GetItemAmount(2));
			Assert.True(TradingManager.Trucks[0].TransitDuration <= 0f);
			// Nothing moved: stock stays at 4, the truck stays home and the order stays first.
			Assert.Equal(order.Data.ID, TradingManager.Customers[0].ID);
		}
	}

	[Fact]
	public void AVisitorWhoseItemIsMissingIsOfferedServingForCoins()
	{
		using (GameRun game = new GameRun(NoVisitorsYet))
		{
			PlayerState server = game.Server.Player;
			// Wants 2 of item 4, which the stock lacks.
			CircusCustomerState wish = new CircusCustomerState { ID = server.NextCustomersID(), ItemID = 4, Amount = 2, Money = 30, Points = 6 };
			server.CircusCustomers.Add(wish);
			Assert.True(game.Load());
			BuildingCharacter visitor = VisitorManager.activeCharacter.Single(c => c != null && c.CharacterID == wish.ID);
			visitor.ClickAction(true);
			GUIServeImmediately offer = GameManager.GetGUIElement<GUIServeImmediately>();
			Assert.True(game.Until(() => offer.IsOpen, 10f));
			// The offer to serve for diamonds shows a price of 2.
			Assert.Equal("2", Field<UILabel>(offer, "labelDiamondAmount").text);
			Assert.True(visitor.IsEnabled);
			Assert.Contains(wish, server.CircusCustomers);

			offer.OnClickServe();
			Assert.True(game.Until(() => !visitor.IsEnabled, 10f));
			// Serving costs the 2 diamonds (20 to 18) and still pays the 30 money (500 to 530).
			Assert.Equal(18, GameManager.Player.Coins);
			Assert.Equal(server.Coins, GameManager.Player.Coins);
			Assert.Equal(530, server.Money);
			Assert.Equal(server.Money, GameManager.Player.Money);
		}
	}

	[Fact]
	public void WithTheTruckOnTheRoadTheNextOrderOffersToBringItBack()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			server.TradingCustomers.Add(new TradingCustomerState { ID = server.NextCustomersID(), ItemID = 1, Amount = 1, Money = 5 });
			server.TradingCustomers.Add(new TradingCustomerState { ID = server.NextCustomersID(), ItemID = 2, Amount = 1, Money = 5 });
			Assert.True(game.Load());
			// The first order leaves with the only truck.
			TradingManager.ServeCustomerRequest(TradingManager.Customers[0]);
			Assert.True(game.Until(() => TradingManager.Trucks[0].TransitDuration > 0f, 10f));

			// With the truck away, the second order opens the accelerate window instead of sending
			// a serve call. Item 2 stays at 4 and only one order counts as served.
			TradingManager.ServeCustomerRequest(TradingManager.Customers[1]);
			game.Until(() => false, 0.5f);
			Assert.True(GameManager.GetGUIElement<GUITruckAccelerate>().IsOpen);
			Assert.Equal(1, game.Server.Calls.Count(c => c == "customers__serveCustomer"));
			Assert.Equal(4, server.Amount(2));
			Assert.Equal(1, server.TradingCustomersServed);
		}
	}

	[Fact]
	public void TraderGoodsBeyondThePlayersMoneyAreRefused()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			server.Points = PlayerState.LevelThresholds[PlayerState.TraderLevel - 1];
			// 10 money is too little for the popcorn.
			server.Money = 10;
			Assert.True(game.Load());
			GUITraderMenu menu = OpenTrader(game);
			ProductionManager.Item popcorn = ProductionManager.GetItem(4);
			menu.AddToCart(popcorn, TradingManager.TraderConfigItems.Single(i => i.ID == 4));
			// The cart turns the item away and opens a warning, so the cart stays empty.
			Assert.True(GameManager.GetGUIElement<GUITraderWarning>().IsOpen);
			Assert.Equal(0, menu.CountItemsInCart());

			// A copy with amount 1 goes straight to BuyItemsRequest, past the cart, so the
			// server's refusal is seen: the money shop opens and the 10 money is kept.
			ProductionManager.Item order = popcorn.ReturnCopy();
			order.Amount = 1;
			TradingManager.BuyItemsRequest(new List<ProductionManager.Item> { order });
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIMoneyShop>().IsOpen, 10f));
			Assert.Null(server.TraderOrder);
			Assert.Null(TradingManager.CurrentTrading);
			Assert.Equal(10, server.Money);
			Assert.Equal(10, GameManager.Player.Money);
		}
	}

	[Fact]
	public void AnUnfinishedTaskCannotBeFinished()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			// A goal of 10 of item 2 with only 4 in stock leaves the task unfinished.
			TaskState task = new TaskState { ID = server.NextCustomersID(), CharacterID = 0, Type = "Produce", TargetID = 2, Goal = 10, RewardID = -2, RewardAmount = 50 };
			server.Tasks.Add(task);
			TaskBar();
			Assert.True(game.Load());
			GUITaskMenu menu = OpenTask(task.ID);
			// The menu offers cancel but not finish.
			Assert.False(Field<UIButton>(menu, "buttonFinishTask").gameObject.activeSelf);
			Assert.True(Field<UIButton>(menu, "buttonCancelTask").gameObject.activeSelf);

			// Finishing is asked for directly and the server refuses with taskNotFinished; the
			// task, money and stock stay as they were.
			Assert.True(Refused(game, "taskNotFinished", () => TaskManager.FinishTaskRequest(TaskManager.Tasks.Single(t => t.ID == task.ID))));
			Assert.Contains(server.Tasks, t => t.ID == task.ID);
			Assert.Contains(TaskManager.Tasks, t => t.ID == task.ID);
			Assert.Equal(500, server.Money);
			Assert.Equal(4, server.Amount(2));
			Assert.Equal(500, GameManager.Player.Money);
		}
	}

	// ---- How the player reaches the screens ----

	/// <summary>
	/// A new game has no visitors. (VisitorManager clears its lists when the scene is loaded; the
	/// host does not report the first scene's load, so those of an earlier run would stay.)
	/// </summary>
	private static void NoVisitorsYet()
	{
		VisitorManager.activeCharacter.Clear();
		VisitorManager.activeConfettiCharacter.Clear();
	}

	private static GUICustomer OpenOrderBoard(GameRun game)
	{
		// Waits until both the customers and the trucks have arrived from the server before
		// clicking the trading post.
		Assert.True(game.Until(() => TradingManager.Customers.Count > 0 && TradingManager.Trucks.Count > 0, 10f));
		BuildingTradingPost.Instance.ClickAction(false);
		GUICustomer window = GameManager.GetGUIElement<GUICustomer>();
		Assert.True(game.Until(() => window.IsOpen, 5f));
		return window;
	}

	private static GUITraderMenu OpenTrader(GameRun game)
	{
		BuildingTrader.Instance.ClickAction(false);
		GUITraderMenu menu = GameManager.GetGUIElement<GUITraderMenu>();
		Assert.True(game.Until(() => menu.IsOpen, 5f));
		return menu;
	}

	/// <summary>
	/// The task bar holds one element per task the server gives (the host's scene makes eight).
	/// </summary>
	private static void TaskBar()
	{
		TaskManager manager = UnityEngine.Object.FindObjectOfType<TaskManager>();
		// Keeps the first three of the scene's task elements and writes the shorter list back into
		// the private field.
		Scene.Set(manager, "interfaceTaskElements", Field<List<GUITaskElement>>(manager, "interfaceTaskElements").Take(3).ToList());
	}

	private static GUITaskMenu OpenTask(int taskID)
	{
		TaskManager.InitializeMenuRequest(taskID);
		GUITaskMenu menu = GameManager.GetGUIElement<GUITaskMenu>();
		Assert.True(menu.IsOpen);
		return menu;
	}

	/// <summary>
	/// The scene's two lease rows (one day, three days; the host makes eight); returns the first
	/// row's button.
	/// </summary>
	private static UIButton LeaseRows(GUILeaseTruck lease)
	{
		// The list is changed in place, so the window keeps the shorter list; rows are removed at
		// index 2 until two are left.
		System.Collections.IList rows = Field<System.Collections.IList>(lease, "leaseButtons");
		while (rows.Count > 2)
		{
			rows.RemoveAt(2);
		}
		// Each row holds its button in a field named ButtonLease.
		return Field<UIButton>(rows[0], "ButtonLease");
	}

	private static List<GUICustomerElement> Elements(GUICustomer window)
	{
		// Reads the window's private list of order elements, in board order.
		return Field<List<GUICustomerElement>>(window, "customerElements");
	}

	/// <summary>Sends the request and runs until the server's refusal pops up.</summary>
	private static bool Refused(GameRun game, string warning, Action request)
	{
		request();
		// The expected text is the translation of warning_ plus the key, for example
		// warning_notEnoughItems. Any popup whose label matches ends the wait, and false comes
		// back if none shows within ten seconds.
		string message = TranslationManager.GetTranslation("warning_" + warning);
		return game.Until(() => UnityEngine.Object.FindObjectsOfType<Popup>().Any(p => p.Label.text == message), 10f);
	}

	/// <summary>Lets game time pass in whole seconds a frame, for the long waits.</summary>
	private static bool Wait(GameRun game, Func<bool> condition, float seconds)
	{
		float step = Engine.FrameStep;
		Engine.FrameStep = 1f;
		try
		{
			// Two seconds are added to the allowed time as a margin.
			return game.Until(condition, seconds + 2f);
		}
		finally
		{
			// The frame step is restored even if the condition throws, so later waits run at the
			// normal pace.
			Engine.FrameStep = step;
		}
	}

	private static T Field<T>(object target, string name)
	{
		// Finds instance fields of the runtime type, public or not, but not private fields
		// declared on a base class. A missing name makes GetField return null and the call throw
		// NullReferenceException, and a wrong T throws InvalidCastException.
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}
}
