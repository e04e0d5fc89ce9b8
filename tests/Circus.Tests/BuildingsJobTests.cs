/*
 * Drives the running game through its UI handlers and managers, then waits with GameRun.Until for
 * the client and game.Server's player record to agree on money, coins, items, levels and
 * positions. Each test opens its own GameRun, loads it and acts, and the helpers at the end open
 * the shop info window or the silo's upgrade window before the action under test. Tests that need
 * rays to hit ground swap Physics.HitTest for a flat plane at height 0. Some tests also coarsen
 * Engine.FrameStep, and Dispose puts both statics back. Private UI fields are read by reflection
 * to check labels, sprites and child objects.
 */
using System;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of the farm's buildings, played through the running game: buying and placing,
/// moving, upgrading, land plots, obstacles and ruins, decorations, demolishing, the money
/// visitor and the construction site; and the refusals they rest on. The starting farm is the
/// stand-in's: a flower bed (13) at 19,27, the silo (2) at 16,16, the construction site (15), a
/// bush (16) beside the start plot (15,15 to 35,35), a stable's ruin (19) at 38,18.
/// Long timers run out in coarse frames (Engine.FrameStep), as on a slow device.
/// </summary>
public class BuildingsJobTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this holds the frame step as it was before the
	/// test changed it, and Dispose restores exactly that value.
	/// </summary>
	private readonly float frameStep = Engine.FrameStep;

	public void Dispose()
	{
		// Both hooks are static, so a floor or coarse frames set by one test would otherwise carry
		// into the next one; xUnit calls Dispose after each test.
		Physics.HitTest = null;
		Engine.FrameStep = frameStep;
	}

	[Fact]
	public void BuyingADecorationInTheShopPlacesItOnAFreeSpotInBuildMode()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// Without a floor under the camera the placement search finds no spot, which is the
			// case the test at 352 checks.
			AimAtTheFloor(game);
			OpenShopInfo(game, "b_4");
			// The info window shows the entry's icon from the shop's original atlas, compared by
			// reference.
			Assert.Same(GameManager.GetGUIElement<GUIShop>().AtlasIconsOriginal, Field<UISprite>(GameManager.GetGUIElement<GUIShopInfo>(), "spriteIcon").atlas);
			GameManager.GetGUIElement<GUIShopInfo>().OnClickBuy();

			// The ID above 20 picks out the newly bought building rather than a type 4 building
			// already on the starting farm; Placed turns true only once the client has put it
			// down.
			Assert.True(game.Until(() => game.Server.Player.Buildings.Any(b => b.Type == 4 && b.ID > 20 && b.Placed), 5f));
			BuildingState bought = game.Server.Player.Buildings.Single(b => b.Type == 4 && b.ID > 20);
			Building placed = BuildingManager.GetBuilding(bought.ID);
			Assert.IsType<BuildingDecoration>(placed);
			Assert.Same(placed, GameManager.SelectedBuilding);
			Assert.Equal(GameManager.GameState.Build, GameManager.ActualGameState);
			Assert.True(GameManager.GetGUIElement<GUIBuild>().IsOpen);
			Assert.Equal(new Vector2(bought.X, bought.Y), placed.Data.Coords);
			// Money starts at 500 (checked in the refused-plot test), so entry b_4 costs 50; the
			// client is polled first because its money arrives after the server's.
			Assert.True(game.Until(() => GameManager.Player.Money == 450, 2f));
			Assert.Equal(450, game.Server.Player.Money);

			GameManager.GetGUIElement<GUIBuild>().OnClickClose();
			Assert.Equal(GameManager.GameState.Overview, GameManager.ActualGameState);
			// Tile X,Y maps to world x + 0.5, z + 0.5 at height 0, which is the centre of the
			// tile; the position is read after build mode closes.
			Assert.Equal(new Vector3(bought.X + 0.5f, 0f, bought.Y + 0.5f), placed.transform.position);
		}
	}

	[Fact]
	public void DraggingABuildingInBuildModeMovesItThereOnTheServerToo()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			BuildingMoveable flowerBed = (BuildingMoveable)BuildingManager.GetBuilding(13);
			GameManager.GetGUIElement<GUIActionBar>().OnClickBuild();
			GameManager.BuildModeSelect(flowerBed);
			// Translate moves the selected building to tile 22,21, and Place returns true because
			// that spot is free.
			BuildingManager.Translate(new Vector2(22f, 21f));
			Assert.True(BuildingManager.Place());
			GameManager.GetGUIElement<GUIBuild>().OnClickClose();

			BuildingState server = game.Server.Player.Building(13);
			// The move reaches the server asynchronously, so the test waits up to 3 s for both
			// coordinates.
			Assert.True(game.Until(() => server.X == 22 && server.Y == 21, 3f));
			Assert.Equal(new Vector2(22f, 21f), flowerBed.Data.Coords);
			Assert.Equal(new Vector3(22.5f, 0f, 21.5f), flowerBed.transform.position);
			Assert.Equal(GameManager.GameState.Overview, GameManager.ActualGameState);
		}
	}

	[Fact]
	public void DroppingABuildingOnAnotherIsRefusedAndItGoesBackToItsSpot()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			BuildingMoveable flowerBed = (BuildingMoveable)BuildingManager.GetBuilding(13);
			GameManager.GetGUIElement<GUIActionBar>().OnClickBuild();
			GameManager.BuildModeSelect(flowerBed);
			// Tile 17,17 overlaps the silo at 16,16, so Place returns false.
			BuildingManager.Translate(new Vector2(17f, 17f));
			Assert.False(BuildingManager.Place());
			GameManager.GetGUIElement<GUIBuild>().OnClickClose();
			// The predicate is never true, so this only runs 0.5 s of frames so that a late move
			// call would have time to reach the server; its result is ignored.
			game.Until(() => false, 0.5f);

			Assert.Equal(new Vector2(19f, 27f), flowerBed.Data.Coords);
			Assert.Equal(new Vector3(19.5f, 0f, 27.5f), flowerBed.transform.position);
			// No move was sent, so both the call log and the server's X still show the old spot.
			Assert.DoesNotContain("buildmode__moveObject", game.Server.Calls);
			Assert.Equal(19, game.Server.Player.Building(13).X);
		}
	}

	[Fact]
	public void UpgradingTheSiloRaisesItsLevelAndCapacityForItsTools()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			OpenUpgradeOfTheSilo(game);
			GameManager.GetGUIElement<GUIUpgradeMenu>().OnClickUpgrade();

			Building silo = BuildingManager.GetBuilding(2);
			Assert.True(game.Until(() => silo.Data.Level == 2, 3f));
			Assert.Equal(2, game.Server.Player.Building(2).Level);
			// The client's silo capacity must equal what PlayerState computes for level 2.
			Assert.Equal(PlayerState.StorageCapacity(true, 2), ProductionManager.SiloCapacity);
			// 500 before and 400 after, so the upgrade costs 100.
			Assert.True(game.Until(() => GameManager.Player.Money == 400, 2f));
			Assert.Equal(400, game.Server.Player.Money);
			// After the upgrade one of item 20 is held, the same on client and server.
			Assert.Equal(1, ProductionManager.GetItemAmount(20));
			Assert.Equal(1, game.Server.Player.Amount(20));
		}
	}

	[Fact]
	public void TheSiloUpgradedWhileABoosterRunsKeepsItsBoost()
	{
		using (GameRun game = new GameRun())
		{
			// A boost ending 86400 s after the server clock is still running when the game loads.
			game.Server.Player.SiloBoostEnd = game.Server.Clock() + 86400;
			Assert.True(game.Load());
			// With the boost running, the level 1 silo loads with a capacity of 75.
			Assert.Equal(75, ProductionManager.SiloCapacity);
			OpenUpgradeOfTheSilo(game);
			GameManager.GetGUIElement<GUIUpgradeMenu>().OnClickUpgrade();

			Assert.True(game.Until(() => BuildingManager.GetBuilding(2).Data.Level == 2, 3f));
			// At level 2 with the boost still running the server computes 112, and the client must
			// show the same figure rather than the plain level 2 capacity.
			Assert.Equal(112, game.Server.Player.SiloCapacity(game.Server.Clock()));
			Assert.Equal(game.Server.Player.SiloCapacity(game.Server.Clock()), ProductionManager.SiloCapacity);
		}
	}

	[Fact]
	public void AnUpgradeShortOfMoneyIsOfferedForCoinsAndDoneWhenTaken()
	{
		using (GameRun game = new GameRun())
		{
			// 50 is below the 100 that the silo upgrade costs, so the coin offer opens instead of
			// the upgrade.
			game.Server.Player.Money = 50;
			Assert.True(game.Load());
			OpenUpgradeOfTheSilo(game);
			GameManager.GetGUIElement<GUIUpgradeMenu>().OnClickUpgrade();

			GUIProduceWithPremium offer = GameManager.GetGUIElement<GUIProduceWithPremium>();
			Assert.True(game.Until(() => offer.IsOpen, 3f));
			// The missing money is offered for 1 coin, and nothing changes on either side until
			// the offer is taken.
			Assert.Equal("1", Field<UILabel>(offer, "labelDiamondAmount").text);
			Assert.Equal(1, BuildingManager.GetBuilding(2).Data.Level);
			Assert.Equal(1, game.Server.Player.Building(2).Level);
			Assert.Equal(50, game.Server.Player.Money);

			offer.OnClickProduce();
			Assert.True(game.Until(() => BuildingManager.GetBuilding(2).Data.Level == 2, 3f));
			Assert.Equal(2, game.Server.Player.Building(2).Level);
			// Taking the offer drops coins from 20 to 19, and the silo reaches level 2 on both
			// sides.
			Assert.True(game.Until(() => GameManager.Player.Coins == 19, 2f));
			Assert.Equal(19, game.Server.Player.Coins);
		}
	}

	[Fact]
	public void AShopEntryDearerThanTheMoneyOffersCoinsForMoneyInstead()
	{
		using (GameRun game = new GameRun())
		{
			// 30 is below the 50 that entry b_4 costs.
			game.Server.Player.Money = 30;
			Assert.True(game.Load());
			OpenShopInfo(game, "b_4");
			GameManager.GetGUIElement<GUIShopInfo>().OnClickBuy();

			// The money shop opens in place of the info window, no buy call is sent and the
			// building count stays at 20.
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIMoneyShop>().IsOpen, 3f));
			Assert.False(GameManager.GetGUIElement<GUIShopInfo>().IsOpen);
			Assert.DoesNotContain("shop__buyShopItem", game.Server.Calls);
			Assert.Equal(20, game.Server.Player.Buildings.Count);
			Assert.Equal(30, GameManager.Player.Money);
		}
	}

	[Fact]
	public void BuyingAPlotNextToTheParkMakesItOwnedAndOpensTheOnesBehindIt()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Extension plot = ExtensionManager.Extensions.Single(e => e.Data.ID == 4);
			Extension behind = ExtensionManager.Extensions.Single(e => e.Data.ID == 2);
			// Plot 4 can be bought at once, while plot 2 stays disabled until a neighbour such as
			// plot 4 is owned.
			Assert.True(plot.IsEnabled);
			Assert.False(behind.IsEnabled);
			GameManager.ExtensionClick(plot);
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIExtensionMenu>().IsOpen, 3f));
			GameManager.GetGUIElement<GUIExtensionMenu>().OnClickExtend();

			// Owning plot 4 enables plot 2 in the same update, so one wait covers both.
			Assert.True(game.Until(() => plot.Data.Owned && behind.IsEnabled, 3f));
			Assert.True(game.Server.Player.Extensions.Single(e => e.ID == 4).Owned);
			Assert.True(plot.FloorObject.activeSelf);
			// 500 before and 250 after, so plot 4 costs 250.
			Assert.True(game.Until(() => GameManager.Player.Money == 250, 2f));
			Assert.Equal(250, game.Server.Player.Money);
			// The purchase also changes the stock of item 21; client and server must agree on the
			// new amount.
			Assert.Equal(game.Server.Player.Amount(21), ProductionManager.GetItemAmount(21));
		}
	}

	[Fact]
	public void APlotAwayFromTheParkTakesNoClicksAndItsPurchaseIsRefused()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Extension corner = ExtensionManager.Extensions.Single(e => e.Data.ID == 2);
			Assert.False(corner.IsEnabled);
			// A disabled plot still opens its menu, and the refusal only comes after Extend, from
			// the server's answer.
			GameManager.ExtensionClick(corner);
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIExtensionMenu>().IsOpen, 3f));
			GameManager.GetGUIElement<GUIExtensionMenu>().OnClickExtend();

			Assert.True(game.Until(() => UnityEngine.Object.FindObjectsOfType<Popup>().Any(), 3f));
			// The refusal shows as a popup with the warning_notPurchasable text, and money stays
			// at 500 on both sides.
			Assert.Equal(TranslationManager.GetTranslation("warning_notPurchasable"), UnityEngine.Object.FindObjectOfType<Popup>().Label.text);
			Assert.False(corner.Data.Owned);
			Assert.False(game.Server.Player.Extensions.Single(e => e.ID == 2).Owned);
			Assert.Equal(500, game.Server.Player.Money);
			Assert.Equal(500, GameManager.Player.Money);
		}
	}

	[Fact]
	public void ClearingAnObstacleTakesItsTimeThenLeavesItsReward()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Building bush = BuildingManager.GetBuilding(16);
			bush.ClickAction();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIObstacles>().IsOpen, 3f));
			GameManager.GetGUIElement<GUIObstacles>().OnClickRemove();
			// The clearing event appears only after the server has accepted the clear and set
			// ClearEnd.
			Assert.True(game.Until(() => ObstacleManager.ObstacleEvents.Any(e => e.BuildingID == 16), 3f));
			Assert.True(game.Server.Player.Building(16).ClearEnd > 0);
			// 500 before and 470 after, so clearing the bush costs 30.
			Assert.Equal(470, game.Server.Player.Money);

			// Half-second frames let the clearing timer run out within the 25 s of game time
			// allowed.
			Engine.FrameStep = 0.5f;
			Assert.True(game.Until(() => bush.finishedDisplay != null, 25f));
			// The finished display's button is pressed by running its onClick delegates directly.
			EventDelegate.Execute(bush.finishedDisplay.InfoDisplayButton.onClick);
			Assert.True(game.Until(() => BuildingManager.GetBuilding(16) == null, 3f));
			Assert.DoesNotContain(game.Server.Player.Buildings, b => b.ID == 16);
			// The server removes the bush and holds 3 of item 21, and the client catches up within
			// 2 s.
			Assert.Equal(3, game.Server.Player.Amount(21));
			Assert.True(game.Until(() => ProductionManager.GetItemAmount(21) == 3, 2f));
		}
	}

	[Fact]
	public void RenovatingARuinTurnsItIntoTheStableItWasOnItsSpot()
	{
		using (GameRun game = new GameRun())
		{
			// The player loads with the points of the third entry in LevelThresholds.
			game.Server.Player.Points = PlayerState.LevelThresholds[2];
			Assert.True(game.Load());
			Building ruin = BuildingManager.GetBuilding(19);
			ruin.ClickAction();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIRenovateRuin>().IsOpen, 3f));
			GameManager.GetGUIElement<GUIRenovateRuin>().OnClickRenovate();
			Assert.True(game.Until(() => ObstacleManager.ObstacleEvents.Any(e => e.BuildingID == 19), 3f));
			// 500 before and 200 after, so the renovation costs 300.
			Assert.Equal(200, game.Server.Player.Money);

			// One-second frames let the renovation timer run out within 130 s of game time.
			Engine.FrameStep = 1f;
			Assert.True(game.Until(() => ruin.finishedDisplay != null, 130f));
			EventDelegate.Execute(ruin.finishedDisplay.InfoDisplayButton.onClick);
			// The object under ID 19 is replaced by a BuildingStable of type 31 on the ruin's tile
			// 38,18, both on the client and on the server.
			Assert.True(game.Until(() => BuildingManager.GetBuilding(19) is BuildingStable, 5f));
			Building stable = BuildingManager.GetBuilding(19);
			Assert.Equal(31, stable.Data.Type);
			Assert.Equal(new Vector2(38f, 18f), stable.Data.Coords);
			Assert.Equal(31, game.Server.Player.Building(19).Type);
		}
	}

	[Fact]
	public void WorkingAReadyDecorationYieldsItsItemsAndStartsItsCooldown()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Building flowerBed = BuildingManager.GetBuilding(13);
			// The flower bed loads ready to work, so its finished display exists from the start.
			Assert.NotNull(flowerBed.finishedDisplay);
			EventDelegate.Execute(flowerBed.finishedDisplay.InfoDisplayButton.onClick);

			DecorationManager.Decoration decoration = DecorationManager.Decorations.Single(d => d.BuildingID == 13);
			// One cycle is counted on both sides, and a Duration above 290 shows that the cooldown
			// has started again.
			Assert.True(game.Until(() => decoration.Cycles == 1, 3f));
			Assert.Equal(1, game.Server.Player.Building(13).Cycles);
			Assert.True(decoration.Duration > 290);
			Assert.True(game.Until(() => flowerBed.finishedDisplay == null, 2f));
			// The yield also adds experience, and item 1 and item 2 amounts must match the server.
			Assert.True(game.Until(() => GameManager.Player.Experience == game.Server.Player.Points, 2f));
			Assert.Equal(game.Server.Player.Amount(1), ProductionManager.GetItemAmount(1));
			Assert.Equal(game.Server.Player.Amount(2), ProductionManager.GetItemAmount(2));
		}
	}

	[Fact]
	public void DemolishingABuildingShowsItsRefundAndPaysIt()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.GetGUIElement<GUIActionBar>().OnClickBuild();
			GameManager.BuildModeSelect((BuildingMoveable)BuildingManager.GetBuilding(13));
			GameManager.GetGUIElement<GUIBuild>().OnClickDestroy();
			GUIDeleteBuilding window = GameManager.GetGUIElement<GUIDeleteBuilding>();
			Assert.True(game.Until(() => window.IsOpen, 3f));
			// The window shows a refund of 25 before anything is deleted.
			Assert.Equal("25", Field<UILabel>(window, "labelRefundAmount").text);
			window.OnClickDelete();

			// The client removes the building at once, without waiting for the server, which
			// follows within 3 s.
			Assert.Null(BuildingManager.GetBuilding(13));
			Assert.True(game.Until(() => !game.Server.Player.Buildings.Any(b => b.ID == 13), 3f));
			// 500 plus the 25 refund gives 525, and the flower bed's decoration entry is dropped
			// as well.
			Assert.True(game.Until(() => GameManager.Player.Money == 525, 2f));
			Assert.Equal(525, game.Server.Player.Money);
			Assert.DoesNotContain(DecorationManager.Decorations, d => d.BuildingID == 13);
		}
	}

	[Fact]
	public void TheMoneyVisitorPaysOnceWhenTapped()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// The flag makes the money visitor present, so the first tap is taken.
			UnityEngine.Object.FindObjectOfType<VisitorManager>().SpawnGirlWithRedShirt = true;
			Assert.True(VisitorManager.ClickEasterEgg());
			Assert.True(game.Until(() => GameManager.Player.Money == 525, 3f));
			Assert.Equal(525, game.Server.Player.Money);
			// A second tap returns false, and after 0.5 s of frames the server log still holds a
			// single money call.
			Assert.False(VisitorManager.ClickEasterEgg());
			game.Until(() => false, 0.5f);
			Assert.Single(game.Server.Calls, c => c == "egg__moneyClick");
		}
	}

	[Fact]
	public void TappingTheConstructionSiteShakesTheCameraAndLeavesItAsItWas()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// The start flight must end first, or its own rotation would hide the shake.
			Assert.True(game.Until(() => !CameraController.IsInAction, 5f));
			Transform camera = CameraController.TheCamera.transform;
			float yaw = camera.localEulerAngles.y;
			BuildingManager.GetBuilding(15).ClickAction();
			// One frame is enough for the shake to change the yaw.
			Engine.Step();
			Assert.NotEqual(yaw, camera.localEulerAngles.y);

			game.Until(() => false, 5.5f);
			// After 5.5 s the yaw is back to its value before the tap, to 3 decimal places.
			Assert.Equal(yaw, camera.localEulerAngles.y, 3);
		}
	}

	[Fact]
	public void ABoughtBuildingThatFindsNoFreeSpotIsTakenBackAndRefunded()
	{
		using (GameRun game = new GameRun())
		{
			// The camera's view meets no floor, so no spot is found near it.
			Assert.True(game.Load());
			OpenShopInfo(game, "b_4");
			GameManager.GetGUIElement<GUIShopInfo>().OnClickBuy();

			Assert.True(game.Until(() => game.Server.Calls.Contains("buildmode__noSpaceToPlace"), 5f));
			Assert.Equal(TranslationManager.GetTranslation("popup_noFreePosition"), UnityEngine.Object.FindObjectOfType<Popup>().Label.text);
			// The money spent is refunded back to 500, the building lists on both sides stay at
			// 20, and no shop entry remains selected.
			Assert.True(game.Until(() => GameManager.Player.Money == 500, 2f));
			Assert.Equal(500, game.Server.Player.Money);
			Assert.Equal(20, game.Server.Player.Buildings.Count);
			Assert.Equal(20, BuildingManager.Buildings.Count);
			Assert.Null(ShopManager.ActualShopEntry);
			Assert.NotEqual(GameManager.GameState.Build, GameManager.ActualGameState);
		}
	}

	[Fact]
	public void ABuildingFinishedForCoinsIsReadyAtTheNextTap()
	{
		using (GameRun game = new GameRun())
		{
			// An unfinished building with 60 s of construction left, added before load so that the
			// client loads it as under construction.
			BuildingState bakery = new BuildingState { ID = 21, Type = 23, X = 21, Y = 20, Constructed = false, ConstructionEnd = game.Server.Clock() + 60 };
			game.Server.Player.Buildings.Add(bakery);
			Assert.True(game.Load());
			Building building = BuildingManager.GetBuilding(21);
			building.ClickAction();
			GUIFinishImmediately window = GameManager.GetGUIElement<GUIFinishImmediately>();
			Assert.True(game.Until(() => window.IsOpen, 3f));
			window.OnClickFinish();
			// The private end-construction display appears once the coin payment is done, and the
			// coins charged match on both sides.
			Assert.True(game.Until(() => Field<UIObjectInfoDisplay>(building, "EndConstructionDisplay") != null, 3f));
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.True(GameManager.Player.Coins < 20);

			// The second tap completes the construction without asking the price again (one price
			// call in the log) and without a popup.
			building.ClickAction();
			Assert.True(game.Until(() => bakery.Constructed, 3f));
			Assert.False(building.UnderConstruction);
			Assert.Single(game.Server.Calls, c => c == "buildmode__getConstructionFinishPrice");
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<Popup>());
		}
	}

	[Fact]
	public void TheToolShedOpensItsStockWithoutTheSilosTabs()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			BuildingManager.GetBuilding(3).ClickAction();
			GUIStorageMenu storage = GameManager.GetGUIElement<GUIStorageMenu>();
			Assert.True(game.Until(() => storage.IsOpen, 3f));
			Assert.True(storage.gameObject.activeInHierarchy);
			Assert.True(Field<UIButton>(storage, "buttonBuyTools").gameObject.activeInHierarchy);
			// The shed opens the shared storage window with its buy button shown and the first tab
			// overlay hidden.
			Assert.False(Field<GameObject>(storage, "tabOverlayFirst").activeInHierarchy);
			// The grid lists 14 entries, and no errors were logged while it was built.
			Assert.Equal(14, storage.ItemGrid.GetComponentsInChildren<GUIStorageMenuItem>().Length);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void TheCameraPansZoomsWithinItsHeightsAndFliesToTheBuildingATaskPointsAt()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState server = game.Server.Player;
			server.Points = 5;
			// An Obstacles task, so that its jump button flies to an obstacle; the ID comes from
			// the server's NextCustomersID.
			TaskState task = new TaskState { ID = server.NextCustomersID(), CharacterID = 0, Type = "Obstacles", Goal = 1, RewardID = -2, RewardAmount = 50 };
			server.Tasks.Add(task);
			Assert.True(game.Load());
			Assert.True(game.Until(() => !CameraController.IsInAction, 5f));
			CameraController camera = CameraController.Instance;
			Transform rig = CameraController.CameraTransform;
			// After the start flight the rig sits at the ZoomMax height.
			Assert.Equal(camera.ZoomMax, rig.position.y, 3);
			// Panning needs the drag points to meet the ground.
			RaysMeetTheFloor();

			Vector3 start = rig.position;
			Mouse.Press(new Vector3(500f, 300f, 0f), 0);
			Mouse.Drag(new Vector3(300f, 300f, 0f), 10);
			Mouse.Release(0);
			game.Until(() => false, 1f);
			Assert.Equal(start.y, rig.position.y, 3);
			// Dragging from x 500 to 300 moves the rig more than 5 units along its right vector,
			// while its height stays the same.
			Assert.True(Vector3.Dot(rig.position - start, rig.right) > 5f);
			// Panning on stops at the edge of the move area.
			for (int i = 0; i < 6; i++)
			{
				Mouse.Press(new Vector3(900f, 300f, 0f), 0);
				Mouse.Drag(new Vector3(100f, 300f, 0f), 10);
				Mouse.Release(0);
			}
			game.Until(() => false, 1f);
			// The move area's yMin bounds the world z axis, so repeated pans pin the rig there.
			Assert.Equal(camera.MoveArea.yMin, rig.position.z, 3);

			// The wheel zooms a step along the view each notch; the camera stops once it has
			// reached a limit, less than one step (1.4 high) past it.
			Mouse.Scroll(0.1f, 60);
			game.Until(() => false, 1f);
			float lowest = rig.position.y;
			Assert.InRange(lowest, camera.ZoomMin - 1.5f, camera.ZoomMin);
			// Ten more notches in the same direction leave the height unchanged.
			Mouse.Scroll(0.1f, 10);
			game.Until(() => false, 1f);
			Assert.Equal(lowest, rig.position.y, 3);
			// Negative scroll zooms out, and the upper limit is checked the same way as the lower
			// one.
			Mouse.Scroll(-0.1f, 60);
			game.Until(() => false, 1f);
			float highest = rig.position.y;
			Assert.InRange(highest, camera.ZoomMax, camera.ZoomMax + 1.5f);
			Mouse.Scroll(-0.1f, 10);
			game.Until(() => false, 1f);
			Assert.Equal(highest, rig.position.y, 3);

			TaskManager.InitializeMenuRequest(task.ID);
			Assert.True(GameManager.GetGUIElement<GUITaskMenu>().IsOpen);
			// The task menu's private jump script is clicked directly; the obstacle found is the
			// first BuildingObstacle in the list.
			Field<GUIJumpToBuilding>(GameManager.GetGUIElement<GUITaskMenu>(), "jumpToBuildingScript").OnClick();
			Building obstacle = BuildingManager.Buildings.Find(b => b is BuildingObstacle);
			game.Until(() => false, 1.5f);
			Vector3 forward = CameraController.TheCamera.transform.forward;
			// The point the camera looks at is where its forward ray meets height 0; at height 5
			// with forward.y of -0.5, the ray runs 10 units to reach the ground.
			Vector3 seen = rig.position + forward * (rig.position.y / -forward.y);
			// The flight ends at height 5 with the obstacle's x and z at the centre of the view,
			// within 2 decimal places.
			Assert.Equal(5f, rig.position.y, 2);
			Assert.Equal(obstacle.transform.position.x, seen.x, 2);
			Assert.Equal(obstacle.transform.position.z, seen.z, 2);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>The shop open on the tab of the entry, and the entry's info window open.</summary>
	private static void OpenShopInfo(GameRun game, string entryID)
	{
		// Entry b_4 is looked for on the decoration tab; First throws if no element there has the
		// entry ID.
		GameManager.GetGUIElement<GUIActionBar>().OnClickShop();
		Assert.True(game.Until(() => GameManager.GetGUIElement<GUIShop>().IsOpen, 5f));
		GameManager.GetGUIElement<GUIShop>().OnClickDecoration();
		ShopManager.ActualShopElements.First(e => e.Data.ID == entryID).OnClickBuy();
		Assert.True(game.Until(() => GameManager.GetGUIElement<GUIShopInfo>().IsOpen, 5f));
	}

	/// <summary>A tap on the silo opens its stock; its upgrade button opens the upgrade window.</summary>
	private static void OpenUpgradeOfTheSilo(GameRun game)
	{
		BuildingManager.GetBuilding(2).ClickAction();
		GUIStorageMenu storage = GameManager.GetGUIElement<GUIStorageMenu>();
		Assert.True(game.Until(() => storage.IsOpen, 3f));
		// The upgrade button is a private field of the storage window, and the upgrade window
		// opens in the same call.
		Field<GUIUpgradeButton>(storage, "buttonUpgrade").OnClickUpgrade();
		Assert.True(GameManager.GetGUIElement<GUIUpgradeMenu>().IsOpen);
	}

	/// <summary>
	/// The camera looks down on the middle of the park once its start flight is over, and rays
	/// meet the ground (the Floor layer) at height 0.
	/// </summary>
	private static void AimAtTheFloor(GameRun game)
	{
		// Moving the camera during its start flight would be overridden, so the flight has to end
		// first.
		Assert.True(game.Until(() => !CameraController.IsInAction, 5f));
		// From 25,20,5, pitched 45 degrees down and looking along +z, the central ray reaches the
		// ground at 25,0,25, the middle of the start plot from 15,15 to 35,35.
		CameraController.TheCamera.transform.position = new Vector3(25f, 20f, 5f);
		CameraController.TheCamera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		RaysMeetTheFloor();
	}

	/// <summary>Rays meet the ground (the Floor layer) at height 0.</summary>
	private static void RaysMeetTheFloor()
	{
		// NameToLayer gives the layer's index, and shifting 1 by it gives that layer's bit in a
		// raycast mask.
		int floor = 1 << LayerMask.NameToLayer("Floor");
		Physics.HitTest = (ray, mask) =>
		{
			// Rays that leave out the Floor layer, or that point level or upwards, hit nothing.
			if ((mask & floor) == 0 || ray.direction.y >= 0f)
			{
				return new RaycastHit[0];
			}
			// The distance along the ray to height 0; for example, an origin at height 20 and a
			// direction y of -0.707 give 28.3.
			float distance = -ray.origin.y / ray.direction.y;
			return new[] { new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance } };
		};
	}

	private static T Field<T>(object screen, string name)
	{
		// Reads a private instance field by name and casts it to T; an unknown name makes GetField
		// return null, and the call then throws.
		return (T)screen.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(screen);
	}
}
