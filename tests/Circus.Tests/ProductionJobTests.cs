/*
 * Each test seeds the server's player state before Load where it needs to. It then drives the game
 * through GUI handlers and GameManager.BuildingClick, and runs frames with game.Until until client
 * managers and server state match. The private helpers do six jobs: open the ring menu or silo and
 * wait for it, find a building's single production, find the ring menu's product slot or the wheat
 * tile, read private fields by reflection, and let long production times pass in one-second frames
 * through Ripen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Production jobs as the player does them: fields, production buildings, booths, trees, the
/// silo and the coin offers, each through the screen or click the game joins it to, with the
/// client and the server stand-in agreeing afterwards.
/// </summary>
public class ProductionJobTests
{
	/// <summary>
	/// Building IDs looked up with BuildingManager.GetBuilding. Bakery and Booth exist only in the
	/// tests that add them to the server player before Load.
	/// </summary>
	private const int Field = 4, Silo = 2, CherryTree = 12, Bakery = 30, Booth = 31;
	/// <summary>
	/// Item IDs, passed to GetItemAmount and the server's Amount. Wheat and Corn are also used as
	/// the field's recipe IDs.
	/// </summary>
	private const int Wheat = 1, Corn = 2, Popcorn = 4, Bread = 5, Cherry = 10;

	[Fact]
	public void PlantingAFieldAndHarvestingItWhenRipeGoOutBatchedTwoSecondsLater()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Field);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == Wheat));
			// Time.time at planting, so the delay before the server receives the job can be
			// measured.
			float planted = Time.time;
			Assert.Equal(5, ProductionManager.GetItemAmount(Wheat));
			// Until the server answers, the new production carries ID -1 and the server has none
			// for the field.
			Assert.Equal(-1, ProductionIn(Field).ID);
			Assert.Empty(game.Server.Player.ProductionsOf(Field));
			Assert.True(game.Until(() => ProductionIn(Field).ID > 0, 5f));
			// The planting reaches the server between two and three seconds later, as part of a
			// batch__processCalls call.
			Assert.InRange(Time.time - planted, 2f, 3f);
			Assert.Contains("batch__processCalls", game.Server.Calls);
			Assert.Equal(5, game.Server.Player.Amount(Wheat));
			// Ripen allows 65 seconds, in one-second frames, for the wheat to finish growing.
			Assert.True(Ripen(game, () => ProductionIn(Field).Duration <= 0, 65f));

			GameManager.BuildingClick(BuildingManager.GetBuilding(Field), true);
			// Harvesting adds two wheat on the client at once, 5 to 7, and removes the production
			// before the server has answered.
			Assert.Equal(7, ProductionManager.GetItemAmount(Wheat));
			Assert.Null(ProductionIn(Field));
			Assert.True(game.Until(() => game.Server.Player.Amount(Wheat) == 7, 5f));
			Assert.Empty(game.Server.Player.ProductionsOf(Field));
			// The harvest gives one point on the server, matched by the client's experience.
			Assert.Equal(1, game.Server.Player.Points);
			Assert.Equal(1, GameManager.Player.Experience);
		}
	}

	[Fact]
	public void BreadMadeInTheBakeryIsCollectedIntoTheSilo()
	{
		using (GameRun game = new GameRun())
		{
			// The points and the bakery are set on the server player before Load, so the client
			// loads them with the farm.
			game.Server.Player.Points = 20;
			game.Server.Player.Buildings.Add(new BuildingState { ID = Bakery, Type = 23, X = 21, Y = 21 });
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Bakery);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == 101));
			// Producing recipe 101 leaves three wheat, on the client at once and on the server
			// once the job is confirmed.
			Assert.Equal(3, ProductionManager.GetItemAmount(Wheat));
			Assert.True(game.Until(() => ProductionIn(Bakery).ID > 0, 5f));
			Assert.Equal(3, game.Server.Player.Amount(Wheat));
			Assert.True(Ripen(game, () => ProductionIn(Bakery).Duration <= 0, 305f));

			GameManager.BuildingClick(BuildingManager.GetBuilding(Bakery), true);
			Assert.Equal(1, ProductionManager.GetItemAmount(Bread));
			Assert.True(game.Until(() => game.Server.Player.Amount(Bread) == 1, 5f));
			Assert.Empty(game.Server.Player.ProductionsOf(Bakery));
			// Points go from the 20 set above to 24, and the client's experience follows.
			Assert.Equal(24, game.Server.Player.Points);
			Assert.Equal(24, GameManager.Player.Experience);
		}
	}

	[Fact]
	public void PopcornMadeInABoothIsCollectedIntoTheBoothsStock()
	{
		using (GameRun game = new GameRun())
		{
			game.Server.Player.Buildings.Add(new BuildingState { ID = Booth, Type = 26, X = 22, Y = 12 });
			Assert.True(game.Load());
			GameManager.BuildingClick(BuildingManager.GetBuilding(Booth), false);
			GUIBoothMenu menu = GameManager.GetGUIElement<GUIBoothMenu>();
			Assert.True(game.Until(() => menu.IsOpen, 5f));
			// Recipe 103 is produced through the booth's own menu, which the click with false
			// opens instead of the ring menu.
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == 103));
			Assert.Equal(2, ProductionManager.GetItemAmount(Corn));
			Assert.True(game.Until(() => ProductionIn(Booth).ID > 0, 5f));
			Assert.Equal(2, game.Server.Player.Amount(Corn));
			Assert.True(Ripen(game, () => ProductionIn(Booth).Duration <= 0, 125f));

			GameManager.BuildingClick(BuildingManager.GetBuilding(Booth), true);
			// The collected popcorn goes into the booth's own inventory, five of it, while the
			// server's popcorn stock stays at zero.
			Assert.True(game.Until(() => ProductionManager.BoothSetup[Booth].Inventory.Exists(i => i.ID == Popcorn && i.Amount == 5), 5f));
			Assert.Null(ProductionIn(Booth));
			Assert.Equal(5, game.Server.Player.BoothOf(Booth).Amount(Popcorn));
			Assert.Empty(game.Server.Player.ProductionsOf(Booth));
			Assert.Equal(0, game.Server.Player.Amount(Popcorn));
			Assert.Equal(3, GameManager.Player.Experience);
		}
	}

	[Fact]
	public void FinishingAFieldAtOnceCostsTheCoinsTheWindowShows()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Field);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == Wheat));
			// Besides the server ID, the test waits for RequestBatchInProgress to be false, so the
			// planting batch has completed before the instant finish is clicked.
			Assert.True(game.Until(() => ProductionIn(Field).ID > 0 && !NetworkRequests.RequestBatchInProgress, 5f));
			Slot(menu).OnClickFinishInstant();
			GUIFinishImmediately window = GameManager.GetGUIElement<GUIFinishImmediately>();
			Assert.True(game.Until(() => window.IsOpen, 5f));
			// Label reads the window's private labelDiamondAmount field. The shown cost is 1, and
			// the coins then drop to 19 on both client and server.
			Assert.Equal("1", Label(window, "labelDiamondAmount"));

			window.OnClickFinish();
			Assert.True(game.Until(() => ProductionIn(Field).Duration <= 0, 5f));
			Assert.Equal(19, GameManager.Player.Coins);
			Assert.Equal(19, game.Server.Player.Coins);
			// The server's production end is at or before its clock, so the job counts as finished
			// there.
			Assert.True(game.Server.Player.ProductionsOf(Field).Single().End <= game.Server.Clock());
		}
	}

	[Fact]
	public void AbortingAFieldProductionEmptiesTheSlotOnBothSides()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Field);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == Wheat));
			Assert.True(game.Until(() => ProductionIn(Field).ID > 0 && !NetworkRequests.RequestBatchInProgress, 5f));
			// Abort first opens a confirmation; only OnClickCancelProduction removes the
			// production.
			Slot(menu).OnClickAbort();
			GUICancelProduction confirm = GameManager.GetGUIElement<GUICancelProduction>();
			Assert.True(confirm.IsOpen);

			confirm.OnClickCancelProduction();
			Assert.True(game.Until(() => ProductionIn(Field) == null, 5f));
			Assert.Empty(game.Server.Player.ProductionsOf(Field));
			// The wheat spent on planting is not returned: the stock stays at 5 on both sides.
			Assert.Equal(5, ProductionManager.GetItemAmount(Wheat));
			Assert.Equal(5, game.Server.Player.Amount(Wheat));
			Assert.True(menu.IsOpen);
		}
	}

	[Fact]
	public void DonatingWheatFromTheSiloGivesItsValueAsExperience()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIStorageMenu storage = OpenSilo(game);
			// The trash button on the wheat tile opens the convert window, where donating is then
			// chosen.
			WheatTile(storage).OnClickTrash();
			GUIItemConvert donate = GameManager.GetGUIElement<GUIItemConvert>();
			Assert.True(donate.IsOpen);

			donate.OnClickDonate();
			Assert.True(game.Until(() => ProductionManager.GetItemAmount(Wheat) == 5, 5f));
			Assert.Equal(5, game.Server.Player.Amount(Wheat));
			// The donation gives two points on the server and two experience on the client.
			Assert.Equal(2, game.Server.Player.Points);
			Assert.Equal(2, GameManager.Player.Experience);
			Assert.True(game.Until(() => storage.IsOpen && WheatTile(storage) != null, 5f));
			Assert.Equal("5", WheatTile(storage).Text.text);
		}
	}

	[Fact]
	public void ABoughtSiloBoosterRaisesTheSiloAndOpensIt()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUISiloBooster shop = GameManager.GetGUIElement<GUISiloBooster>();
			// The shop's three booster buttons are built from named child objects and set into its
			// private boosterButtons field before the shop opens.
			List<GUISiloBooster.BoosterButton> buttons = Enumerable.Range(0, 3).Select(i => new GUISiloBooster.BoosterButton
			{
				ButtonBooster = Scene.Child<UIButton>(shop.gameObject, "Button" + i),
				LabelCost = Scene.Child<UILabel>(shop.gameObject, "Cost" + i),
				LabelDiscount = Scene.Child<UILabel>(shop.gameObject, "Discount" + i),
				LabelTime = Scene.Child<UILabel>(shop.gameObject, "Time" + i)
			}).ToList();
			Scene.Set(shop, "boosterButtons", buttons);
			OpenSilo(game).OnClickBuyBoost();
			Assert.True(shop.IsOpen);
			// The first button's time label must read "+1" followed by the translation of "day".
			Assert.Equal("+1 " + TranslationManager.GetTranslation("day"), buttons[0].LabelTime.text);

			// OnClickBuy is called with UIButton.current set to the first button, as a press of
			// that button would leave it.
			UIButton.current = buttons[0].ButtonBooster;
			shop.OnClickBuy();
			GUIStorageMenu storage = GameManager.GetGUIElement<GUIStorageMenu>();
			// Buying raises the silo capacity to 75 on both sides and leaves 10 coins, and the
			// storage screen shows the increase as (+25).
			Assert.True(game.Until(() => storage.IsOpen && ProductionManager.SiloCapacity == 75, 10f));
			Assert.Equal(75, game.Server.Player.SiloCapacity(game.Server.Clock()));
			Assert.Equal(10, game.Server.Player.Coins);
			Assert.Equal(10, GameManager.Player.Coins);
			Assert.Equal("(+25)", Label(storage, "labelBooster"));
		}
	}

	[Fact]
	public void PickingARipeTreeBringsItsFruitAndItRipensAgain()
	{
		using (GameRun game = new GameRun())
		{
			// The tree is seeded as ripe: started 1800 seconds ago and ending now on the server
			// clock, with ten cycles left.
			game.Server.Player.TreeStates[CherryTree] = new TreeState { Start = game.Server.Clock() - 1800, End = game.Server.Clock(), CyclesRemaining = 10 };
			Assert.True(game.Load());
			GameManager.BuildingClick(BuildingManager.GetBuilding(CherryTree), true);
			Assert.True(game.Until(() => ProductionManager.GetItemAmount(Cherry) == 3, 5f));
			Assert.Equal(3, game.Server.Player.Amount(Cherry));
			// One pick yields three cherries and uses one cycle, 10 to 9.
			Assert.Equal(9, game.Server.Player.TreeStates[CherryTree].CyclesRemaining);
			DecorationManager.TreeDecoration tree = (DecorationManager.TreeDecoration)DecorationManager.Decorations.Find(d => d.BuildingID == CherryTree);
			Assert.Equal(9, tree.CyclesRemaining);
			// The next cycle lasts about 1800 seconds again, with up to ten seconds of margin for
			// the frames already run.
			Assert.InRange(tree.Duration, 1790, 1800);
			Assert.Equal(2, GameManager.Player.Experience);
		}
	}

	[Fact]
	public void PlantingWithoutSeedsOffersTheSeedsForCoins()
	{
		using (GameRun game = new GameRun())
		{
			// Removing corn from the server's stock before Load leaves the player without corn to
			// plant.
			game.Server.Player.Stock.Remove(Corn);
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Field);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == Corn));
			GUIProduceWithPremium offer = GameManager.GetGUIElement<GUIProduceWithPremium>();
			Assert.True(game.Until(() => offer.IsOpen, 5f));
			// The offer opens instead of planting. Nothing is produced until the player pays the
			// one coin it shows.
			Assert.Null(ProductionIn(Field));
			Assert.Equal("1", Label(offer, "labelDiamondAmount"));
			Assert.Empty(game.Server.Player.ProductionsOf(Field));

			offer.OnClickProduce();
			Assert.True(game.Until(() => ProductionIn(Field) != null, 5f));
			Assert.Equal(Corn, game.Server.Player.ProductionsOf(Field).Single().ItemID);
			Assert.Equal(19, game.Server.Player.Coins);
			Assert.Equal(19, GameManager.Player.Coins);
		}
	}

	[Fact]
	public void FinishingAtOnceWithoutTheCoinsOpensTheCoinShopAndTheFieldGrowsOn()
	{
		using (GameRun game = new GameRun())
		{
			game.Server.Player.Coins = 0;
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Field);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == Wheat));
			Assert.True(game.Until(() => ProductionIn(Field).ID > 0 && !NetworkRequests.RequestBatchInProgress, 5f));
			Slot(menu).OnClickFinishInstant();
			GUIFinishImmediately window = GameManager.GetGUIElement<GUIFinishImmediately>();
			Assert.True(game.Until(() => window.IsOpen, 5f));

			window.OnClickFinish();
			Assert.True(GameManager.GetGUIElement<GUINotEnoughCurrency>().IsOpen);
			// Until returns false here: within one second, no production__giantGrowth call reaches
			// the server.
			Assert.False(game.Until(() => game.Server.Calls.Contains("production__giantGrowth"), 1f));
			// The production keeps more than 50 seconds of growing time on both client and server.
			Assert.True(ProductionIn(Field).Duration > 50);
			Assert.True(game.Server.Player.ProductionsOf(Field).Single().End > game.Server.Clock() + 50);
		}
	}

	[Fact]
	public void AHarvestThatDoesNotFitTheSiloShowsItFullAndStaysWhereItGrew()
	{
		using (GameRun game = new GameRun())
		{
			// The stock is seeded with 46 wheat and a ripe cherry tree. Planting one wheat brings
			// the stock to 45, as asserted below.
			game.Server.Player.Stock[Wheat] = 46;
			game.Server.Player.TreeStates[CherryTree] = new TreeState { Start = game.Server.Clock() - 1800, End = game.Server.Clock(), CyclesRemaining = 10 };
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Field);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == Wheat));
			menu.OnClickClose();
			GUIFullStorage full = GameManager.GetGUIElement<GUIFullStorage>();
			GameManager.BuildingClick(BuildingManager.GetBuilding(CherryTree), true);
			// The cherry harvest does not fit. The full-storage screen opens, no cherry is added,
			// and no tree cycle is used.
			Assert.True(game.Until(() => full.IsOpen, 5f));
			Assert.Equal(0, ProductionManager.GetItemAmount(Cherry));
			Assert.Equal(0, game.Server.Player.Amount(Cherry));
			Assert.Equal(10, game.Server.Player.TreeStates[CherryTree].CyclesRemaining);
			full.Close();

			Assert.True(Ripen(game, () => ProductionIn(Field).Duration <= 0, 65f));
			GameManager.BuildingClick(BuildingManager.GetBuilding(Field), true);
			// The ripe wheat harvest is refused the same way: the screen opens at once, nothing is
			// sent, and the field keeps its production.
			Assert.True(full.IsOpen);
			Assert.NotNull(ProductionIn(Field));
			Assert.Equal(45, ProductionManager.GetItemAmount(Wheat));
			Assert.False(NetworkRequests.RequestBatchInProgress);
			Assert.Equal(45, game.Server.Player.Amount(Wheat));
			Assert.Single(game.Server.Player.ProductionsOf(Field));
		}
	}

	[Fact]
	public void AFieldThatIsNotRipeCannotBeHarvested()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIRingMenu menu = OpenRingMenu(game, Field);
			menu.ProduceItem(ProductionManager.Recipes.Find(r => r.ID == Wheat));
			Assert.True(game.Until(() => ProductionIn(Field).ID > 0 && !NetworkRequests.RequestBatchInProgress, 5f));
			// Get reads the slot's private buttonProgressBar field, which is disabled while the
			// wheat is still growing.
			Assert.False(((UIButton)Get(Slot(menu), "buttonProgressBar")).isEnabled);

			// A click with true, as used for harvesting above, sends nothing here and changes
			// neither side.
			GameManager.BuildingClick(BuildingManager.GetBuilding(Field), true);
			Assert.False(NetworkRequests.RequestBatchInProgress);
			Assert.Equal(5, ProductionManager.GetItemAmount(Wheat));
			Assert.NotNull(ProductionIn(Field));
			Assert.Single(game.Server.Player.ProductionsOf(Field));
			Assert.Equal(5, game.Server.Player.Amount(Wheat));
		}
	}

	private static GUIRingMenu OpenRingMenu(GameRun game, int buildingID)
	{
		// The click with false opens the ring menu; the helper waits up to five seconds for it and
		// fails the test if it does not open.
		GameManager.BuildingClick(BuildingManager.GetBuilding(buildingID), false);
		GUIRingMenu menu = GameManager.GetGUIElement<GUIRingMenu>();
		Assert.True(game.Until(() => menu.IsOpen, 5f));
		return menu;
	}

	private static GUIStorageMenu OpenSilo(GameRun game)
	{
		GameManager.BuildingClick(BuildingManager.GetBuilding(Silo), false);
		GUIStorageMenu storage = GameManager.GetGUIElement<GUIStorageMenu>();
		Assert.True(game.Until(() => storage.IsOpen, 5f));
		return storage;
	}

	private static GUIStorageMenuItem WheatTile(GUIStorageMenu storage)
	{
		// Finds the tile whose icon sprite is "Icon_" followed by the wheat ID; gives null when no
		// such tile is shown.
		return storage.GetComponentsInChildren<GUIStorageMenuItem>().FirstOrDefault(t => t.Icon.spriteName == "Icon_" + Wheat);
	}

	private static ProductionManager.Production ProductionIn(int buildingID)
	{
		// SingleOrDefault gives null when the building has no production, and throws if it has
		// more than one.
		return ProductionManager.Productions.SingleOrDefault(p => p.BuildingID == buildingID);
	}

	/// <summary>The ring menu's slot that shows a production.</summary>
	private static GUIRingMenuProduction Slot(GUIRingMenu menu)
	{
		// Single throws unless exactly one slot is in the Product state.
		return menu.GetComponentsInChildren<GUIRingMenuProduction>().Single(s => s.state == GUIRingMenuProduction.GUIRingMenuProductionState.Product);
	}

	/// <summary>Lets long game time pass in one-second frames.</summary>
	private static bool Ripen(GameRun game, Func<bool> condition, float seconds)
	{
		// The frame step is set to one second, so the frame count Until derives equals the seconds
		// given; 65 seconds become 65 frames. The finally block restores the old step even when
		// the wait throws.
		float step = Engine.FrameStep;
		Engine.FrameStep = 1f;
		try
		{
			return game.Until(condition, seconds);
		}
		finally
		{
			Engine.FrameStep = step;
		}
	}

	private static object Get(object target, string field)
	{
		// Walks up the base types, because DeclaredOnly finds only fields declared on each type
		// itself, so inherited private fields are found too. Throws if no type in the chain
		// declares the field.
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo info = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
			if (info != null)
			{
				return info.GetValue(target);
			}
		}
		throw new ArgumentException("no field " + field);
	}

	private static string Label(object screen, string field)
	{
		// The field is cast to UILabel, so a field of any other type throws.
		return ((UILabel)Get(screen, field)).text;
	}
}
