using System;
using System.Linq;
using System.Reflection;
using Characters;
using Characters.Animals;
using Characters.Balloons;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The care of the performers: the elephant of the starting farm lives in stable 11.
/// </summary>
public class ShowCareTests
{
	/// <summary>
	/// Shared with ShowCircusTests, which picks the same performer by this id.
	/// </summary>
	internal const int Stable = 11;

	[Fact]
	public void FeedingTheAnimalUsesUpItsFoodAndMakesItHappier()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			BuildingManager.GetBuilding(Stable).ClickAction(false);
			GUIAnimalWindow window = GameManager.GetGUIElement<GUIAnimalWindow>();
			Assert.True(window.IsOpen);
			Assert.Equal(game.Server.Player.Inhabitants[Stable].Name, window.LblName.text);
			// The feeding action is the one with CharAction 1 offered at player level 1; the
			// grooming test picks CharAction 2 the same way.
			GUICharacterAction feed = window.GetComponentsInChildren<GUICharacterAction>().First(a => a.Action.CharAction == 1 && a.Action.PlayerLevel == 1);
			// Read before the click, so the stock can be checked to drop by exactly one.
			int food = ProductionManager.GetItemAmount(feed.Action.Item.ID);

			feed.BtnDragDrop.SendMessage("OnClick");
			// The label changes only once the server has answered, so the test waits on it for up
			// to 5 seconds.
			Assert.True(game.Until(() => window.LblHappiness.text == "60%", 5f));
			Inhabitant animal = game.Server.Player.Inhabitants[Stable];
			Assert.Equal(60, window.Model.Happiness);
			// The server keeps happiness as a fraction, so it is rounded up before it is compared
			// with the whole percent.
			Assert.Equal(60, Math.Ceiling(animal.Happiness));
			// Only a lower bound, because the timer keeps running while the test waits.
			Assert.True(window.Model.HungerTimer > 290f);
			Assert.Equal(food - 1, ProductionManager.GetItemAmount(feed.Action.Item.ID));
			Assert.Equal(food - 1, game.Server.Player.Amount(feed.Action.Item.ID));
			// This holds only while the loaded player starts with no experience, so the action's
			// points are the whole total.
			Assert.Equal(feed.Action.Points, GameManager.Player.Experience);
			Assert.Equal(game.Server.Player.Points, GameManager.Player.Experience);
			Assert.Equal(1, animal.TrainingValue);
		}
	}

	[Fact]
	public void TrainingStartsForMoneyAndFinishesAtOnceForCoinsWithTheNextLevel()
	{
		using (GameRun game = new GameRun())
		{
			// Added before loading, so the farm already holds a building whose construction can
			// also be finished at once; it must still be unfinished at the end.
			BuildingState bakery = new BuildingState { ID = 21, Type = 23, X = 21, Y = 20, Constructed = false, ConstructionEnd = game.Server.Clock() + 60 };
			game.Server.Player.Buildings.Add(bakery);
			Assert.True(game.Load());
			// Set after loading, so Refresh is needed before the client shows the new level and
			// the training button.
			game.Server.Player.Points = PlayerState.LevelThresholds[1];
			game.Server.Player.Inhabitants[Stable].TrainingValue = 3;
			ShowCircusTests.Refresh(game);
			BuildingManager.GetBuilding(Stable).ClickAction(false);
			GUIAnimalWindow window = GameManager.GetGUIElement<GUIAnimalWindow>();
			Assert.True(window.BtnStartTraining.gameObject.activeSelf);

			Inhabitant animal = game.Server.Player.Inhabitants[Stable];
			// The price is read before the click; 500 is the starting money the deduction is
			// checked against.
			int price = PlayerState.TrainingRecipe(animal).Money;
			window.OnClickTraining();
			// The wait ends only once the timer has been set below its initial value, not just
			// when the flag turns on.
			Assert.True(game.Until(() => animal.InTraining && window.Model.TrainingTimer < 1000f, 5f));
			Assert.Equal(CircusCharacterModel.TrainingState.InTraining, window.Model.ModelTrainingState);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			Assert.Equal(500 - price, GameManager.Player.Money);

			window.OnClickClose();
			// The building's offer, closed unused, leaves nothing behind for the training's.
			GUIFinishImmediately finish = GameManager.GetGUIElement<GUIFinishImmediately>();
			// Opens the finish-at-once offer for the bakery first, so the training's offer is
			// shown after one was closed unused.
			BuildingManager.GetBuilding(21).ClickAction();
			Assert.True(game.Until(() => finish.IsOpen, 5f));
			finish.OnClickClose();
			Assert.True(game.Until(() => !finish.IsOpen, 5f));
			BuildingManager.GetBuilding(Stable).ClickAction(false);
			Assert.True(game.Until(() => finish.IsOpen, 5f));
			finish.OnClickFinish();
			CircusCharacterModel model = CircusCharacterManager.FindCharacterModel(Stable);
			Assert.True(game.Until(() => model.Level == 2 && !NetworkManager.RequestInProgress, 5f));
			Assert.False(bakery.Constructed);
			Assert.Equal(2, animal.Level);
			Assert.False(animal.InTraining);
			Assert.Equal(CircusCharacterModel.TrainingState.NotTraining, model.ModelTrainingState);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			// The player starts with 20 coins, so fewer means the finish was paid in coins.
			Assert.True(GameManager.Player.Coins < 20);
			Assert.Equal("2", AnimalManager.Instance.LevelUpScreen.LblLevel.text);
		}
	}

	[Fact]
	public void TheBalloonsOfAHappyAnimalRiseAndEachCaughtOnePaysItsReward()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Inhabitant animal = game.Server.Player.Inhabitants[Stable];
			// Set on the server only; Refresh brings it to the client before the view is looked
			// up.
			animal.BonusReady = true;
			ShowCircusTests.Refresh(game);
			CircusCharacterView view = CircusCharacterManager.FindCharacterView(Stable);
			Assert.NotNull(view.ActualDisplay);

			view.ActualDisplay.InfoDisplayButton.OnClick();
			// Waits until there is one balloon per bonus entry, so every reward can be caught.
			Assert.True(game.Until(() => animal.Bonus.Count > 0 && UnityEngine.Object.FindObjectsOfType<BalloonView>().Length == animal.Bonus.Count, 5f));
			// The expected totals are taken before catching, because the bonus list is empty
			// afterwards.
			int money = animal.Bonus.Where(b => b.Type == "money").Sum(b => b.Amount) + game.Server.Player.Money;
			int[] items = animal.Bonus.Where(b => b.Type == "item").Select(b => b.ItemID).ToArray();
			BalloonView[] balloons = UnityEngine.Object.FindObjectsOfType<BalloonView>();
			Assert.True(BalloonManager.MinigameActive);
			// The clicks are made only once every balloon accepts them.
			Assert.True(game.Until(() => balloons.All(b => b.CanClick), 2f));
			foreach (BalloonView balloon in balloons)
			{
				balloon.GetComponent<InputTrigger>().OnClick();
			}
			Assert.True(game.Until(() => !BalloonManager.MinigameActive && !NetworkManager.RequestInProgress, 5f));
			Assert.Empty(animal.Bonus);
			Assert.Equal(money, game.Server.Player.Money);
			Assert.Equal(money, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Points, GameManager.Player.Experience);
			Assert.All(items, id => Assert.Equal(game.Server.Player.Amount(id), ProductionManager.GetItemAmount(id)));
		}
	}

	[Fact]
	public void GroomingWithoutItsFruitIsOfferedForCoinsAndPaidWithThem()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			BuildingManager.GetBuilding(Stable).ClickAction(false);
			GUIAnimalWindow window = GameManager.GetGUIElement<GUIAnimalWindow>();
			GUICharacterAction groom = window.GetComponentsInChildren<GUICharacterAction>().First(a => a.Action.CharAction == 2 && a.Action.PlayerLevel == 1);
			// With none of the fruit in stock, the click opens the offer to produce it for coins
			// instead of using it.
			Assert.Equal(0, ProductionManager.GetItemAmount(groom.Action.Item.ID));

			groom.BtnDragDrop.SendMessage("OnClick");
			GUIProduceWithPremium offer = GameManager.GetGUIElement<GUIProduceWithPremium>();
			Assert.True(game.Until(() => offer.IsOpen, 5f));
			offer.OnClickProduce();
			Assert.True(game.Until(() => window.LblHappiness.text == "60%", 5f));
			Inhabitant animal = game.Server.Player.Inhabitants[Stable];
			Assert.Equal(60, Math.Ceiling(animal.Happiness));
			Assert.True(window.Model.GroomTimer > 400f);
			// Below the starting 20 coins: the production was paid in coins, and the fruit stock
			// stays at zero.
			Assert.True(game.Server.Player.Coins < 20);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.Equal(0, game.Server.Player.Amount(groom.Action.Item.ID));
		}
	}

	[Fact]
	public void RenamingThePerformerKeepsTheNameAndATooLongOneBringsTheOldBack()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			BuildingManager.GetBuilding(Stable).ClickAction(false);
			GUIAnimalWindow window = GameManager.GetGUIElement<GUIAnimalWindow>();
			window.InputName.value = "Dumbo";
			window.OnSubmitName();
			Inhabitant animal = game.Server.Player.Inhabitants[Stable];
			Assert.True(game.Until(() => animal.Name == "Dumbo" && !NetworkManager.RequestInProgress, 5f));
			Assert.Equal("Dumbo", window.Model.Name);
			Assert.Equal("Dumbo", window.LblName.text);

			// This name is too long; the server keeps the old one and the client shows it again.
			window.InputName.value = "Dumbo the very famous flying one";
			window.OnSubmitName();
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.Equal("Dumbo", animal.Name);
			Assert.Equal("Dumbo", window.Model.Name);
			Assert.Equal("Dumbo", window.LblName.text);
			// The one popup is the refusal of the long name.
			Assert.Equal(1, PopupManager.GetPopupsOpenCount());
		}
	}
}

/// <summary>
/// The circus show with the performers the player picks in the show menu.
/// </summary>
public class ShowCircusTests
{
	private const int Stable = ShowCareTests.Stable;

	/// <summary>The game's own refresh of the totals and the show overview.</summary>
	internal static void Refresh(GameRun game)
	{
		// Both requests are sent first, then the test waits until neither is still in progress.
		NetworkRequests.GetUserStatusUpdate();
		NetworkRequests.GetCircusShowOverview();
		Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
	}

	private static T Field<T>(object target, string name)
	{
		// Reads a private instance field by its name. If the field is renamed, GetField returns
		// null and the call throws.
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	private static GUICircusShowNew OpenShowMenuAndPickTheElephant(GameRun game)
	{
		GameManager.OpenCircusShowMenu();
		GUICircusShowNew menu = GUICircusShowNew.Instance;
		Assert.True(menu.IsOpen);
		// Single fails the test unless exactly one slot holds the elephant.
		menu.GetComponentsInChildren<GUICircusShowCharacterSlot>().Single(s => s.Character.Id == Stable).OnClickButton();
		return menu;
	}

	/// <summary>A click on the tent, played with the mouse: the ray meets the tent on the Building layer.</summary>
	private static void ClickTheTent()
	{
		// The mask bit of the Building layer; raycasts whose mask lacks it hit nothing.
		int buildings = 1 << LayerMask.NameToLayer("Building");
		Collider tent = BuildingCircus.Instance.GetComponent<Collider>();
		// Any ray that checks the Building layer hits the tent's collider at its position, 20
		// units away.
		Physics.HitTest = (ray, mask) => (mask & buildings) == 0 ? new RaycastHit[0] : new[] { new RaycastHit { collider = tent, point = tent.transform.position, distance = 20f } };
		try
		{
			Mouse.Click(new Vector3(400f, 300f, 0f));
		}
		finally
		{
			// Reset even when the click throws, so later tests use the normal raycasts.
			Physics.HitTest = null;
		}
	}

	[Fact]
	public void TheClickedTentShowsThePerformersAndAShowStartsFromItsOverview()
	{
		using (GameRun game = new GameRun())
		{
			// A player past the first start, whose first click does not start the tutorial.
			game.Server.Player.Points = 5;
			Assert.True(game.Load());
			// The tent is clicked only after the camera has come to rest.
			Assert.True(game.Until(() => !CameraController.IsInAction, 5f));
			ClickTheTent();
			GUICircusOverview overview = GameManager.GetGUIElement<GUICircusOverview>();
			Assert.True(overview.IsOpen);
			Assert.True(BuildingArena.Instance.gameObject.activeSelf);
			Assert.Same(CircusCharacterManager.FindCharacterModel(Stable), BuildingArena.Instance.CurrentActor.ConnectedCircusCharacter);

			// The shows are asked for while the podium still rises: the arena hides and shows at once,
			// and its removed performers play nothing more while the menu is looked at.
			Engine.Step();
			overview.OnClickCicusShows();
			GUICircusShowNew menu = GUICircusShowNew.Instance;
			Assert.True(game.Until(() => menu.IsOpen && !NetworkManager.RequestInProgress, 5f));
			// Only lets 2 seconds of game time pass; the false result is ignored on purpose.
			game.Until(() => false, 2f);
			menu.GetComponentsInChildren<GUICircusShowCharacterSlot>().Single(s => s.Character.Id == Stable).OnClickButton();
			menu.OnClickStartShow();
			Assert.True(game.Until(() => CircusShowManager.ShowIsPlaying, 5f));
			Assert.True(game.Until(() => !CircusShowManager.ShowIsPlaying && !NetworkManager.RequestInProgress, 30f));
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			// More than the starting 500, so the show paid out.
			Assert.True(GameManager.Player.Money > 500);

			// Opened again and closed with nothing to collect: no warning.
			Assert.True(game.Until(() => !CameraController.IsInAction, 5f));
			ClickTheTent();
			Assert.True(overview.IsOpen);
			overview.OnClickClose();
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.False(BuildingArena.Instance.gameObject.activeSelf);
			Assert.Equal(0, PopupManager.GetPopupsOpenCount());
			// The whole run must have logged no errors.
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void APlayerLoadedAtLevelNineHasTheTentOfThatLevel()
	{
		using (GameRun game = new GameRun())
		{
			// LevelThresholds is indexed by level minus one, so index 8 loads a level 9 player;
			// the tent model is the one level 5 already uses.
			game.Server.Player.Points = PlayerState.LevelThresholds[8];
			Assert.True(game.Load());
			Assert.Equal(9, GameManager.Player.Level);
			Assert.True(game.Until(() => BuildingCircus.Instance.ExpansionLevel == PlayerState.TentModels[5], 5f));
		}
	}

	[Fact]
	public void TheTentTakesTheNextModelAtItsLevelAndAFriendsTentShowsTheFriendsLevel()
	{
		using (GameRun game = new GameRun())
		{
			// One point short of level 5, so collecting the flower bed's harvest raises the level.
			game.Server.Player.Points = PlayerState.LevelThresholds[4] - 1;
			Assert.True(game.Load());
			Assert.Equal(1, BuildingCircus.Instance.ExpansionLevel);
			Building flowerBed = BuildingManager.GetBuilding(13);
			// Runs the click handlers of the bed's finished display, which collect it.
			EventDelegate.Execute(flowerBed.finishedDisplay.InfoDisplayButton.onClick);
			GUILevelupMenu levelup = GameManager.GetGUIElement<GUILevelupMenu>();
			Assert.True(game.Until(() => levelup.IsOpen, 5f));
			Assert.Equal(5, GameManager.Player.Level);
			levelup.OnClickClose();
			Assert.True(game.Until(() => BuildingCircus.Instance.ExpansionLevel == PlayerState.TentModels[5], 10f));

			// Puts the friend at level 10, so the visited tent must show the level 10 model.
			game.Server.Player.Other(5001).Farm.Points = PlayerState.LevelThresholds[9];
			GameManager.GetGUIElement<GUIActionBar>().OnClickRelations();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIRelations>().IsOpen && RelationsManager.PlayersFriend != null, 5f));
			GameManager.GetGUIElement<GUIRelations>().RelationsElements.Single(e => e.LabelName.text == "Clara").OnClickVisitFriend();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIVisitFriendHUD>().IsOpen, 30f));
			Assert.Equal(10, game.Server.Player.Other(5001).Level);
			Assert.Equal(PlayerState.TentModels[10], BuildingCircus.Instance.ExpansionLevel);
		}
	}

	[Fact]
	public void AShowWithThePickedPerformerPaysItsRewardsAndRestsThePerformer()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUICircusShowNew menu = OpenShowMenuAndPickTheElephant(game);
			CircusCharacterModel elephant = CircusCharacterManager.FindCharacterModel(Stable);
			Assert.Equal(new[] { elephant }, CircusShowManager.Instance.SelectedCharsForShow);
			// The elephant alone is worth 25, which is why the money afterwards is at least 525.
			Assert.Equal("25", Field<UILabel>(menu, "labelRewardMoney").text);

			Assert.True(Field<UIButton>(menu, "buttonStartShow").isEnabled);
			menu.OnClickStartShow();
			Assert.True(game.Until(() => CircusShowManager.ShowIsPlaying, 5f));
			Assert.False(menu.IsOpen);
			Assert.True(game.Until(() => !CircusShowManager.ShowIsPlaying && !NetworkManager.RequestInProgress, 30f));
			PlayerState player = game.Server.Player;
			Assert.False(player.HasPendingShowRewards);
			Assert.True(player.Money >= 525);
			Assert.Equal(player.Money, GameManager.Player.Money);
			Assert.Equal(player.Points, GameManager.Player.Experience);
			Assert.True(elephant.Cooldown > 1700f);
			Assert.True(CircusShowManager.Instance.ShowCooldownTimer > 500f);
			Assert.Empty(CircusShowManager.Instance.SelectedCharsForShow);
		}
	}

	[Fact]
	public void TheRoundRewardIsCollectedOnceEveryShowOfTheRoundHasBeenStarted()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// Every show of the round counts as started, so the collect button appears after
			// Refresh.
			game.Server.Player.RoundShows.ForEach(s => s.Unlocked = true);
			Refresh(game);
			GUICircusShow shows = GameManager.GetGUIElement<GUICircusShow>();
			shows.Open();
			Assert.True(Field<UIImageButton>(shows, "buttonCollectRewards").gameObject.activeSelf);

			shows.OnClickCollectRewards();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIShowPopup>().IsOpen, 5f));
			Assert.True(CircusShowManager.CurrentRoundRewarded);
			Assert.True(game.Server.Player.ShowRoundRewarded);
			// 20 is the starting coins, so the balance grows by exactly the round reward.
			Assert.Equal(20 + game.Server.Player.ShowRoundRewardCoins, game.Server.Player.Coins);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
		}
	}

	[Fact]
	public void SkippingTheShowCountdownForCoinsStartsTheShowAtOnce()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// A show countdown of 600 seconds; skipping it costs 1 coin, so 20 becomes 19.
			game.Server.Player.ShowCooldownEnd = game.Server.Clock() + 600;
			Refresh(game);
			GUICircusShowNew menu = OpenShowMenuAndPickTheElephant(game);
			menu.OnClickStartShow();
			GUISkipShowCooldown skip = GameManager.GetGUIElement<GUISkipShowCooldown>();
			Assert.True(game.Until(() => skip.IsOpen && Field<GameObject>(skip, "buyButton").activeSelf, 5f));
			Assert.Equal("1", Field<UILabel>(skip, "labelPrice").text);

			skip.OnClickBuy();
			Assert.True(game.Until(() => CircusShowManager.ShowIsPlaying, 5f));
			Assert.Equal(19, game.Server.Player.Coins);
			Assert.Equal(19, GameManager.Player.Coins);
			// The show started by the skip gives the performer its rest.
			Assert.True(game.Server.Player.Inhabitants[Stable].CooldownEnd > 0);
			Assert.True(game.Until(() => !CircusShowManager.ShowIsPlaying, 30f));
		}
	}

	[Fact]
	public void APerformerRestingAfterAShowIsRefusedAndThenOfferedToSkipItsRest()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// The performer rests for 1800 seconds, so the server refuses the show without
			// starting a countdown or leaving rewards pending.
			game.Server.Player.Inhabitants[Stable].CooldownEnd = game.Server.Clock() + 1800;
			OpenShowMenuAndPickTheElephant(game).OnClickStartShow();
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.False(CircusShowManager.ShowIsPlaying);
			Assert.Equal(1, PopupManager.GetPopupsOpenCount());
			Assert.True(CircusCharacterManager.FindCharacterModel(Stable).Cooldown > 1700f);
			Assert.Equal(0, game.Server.Player.ShowCooldownEnd);
			Assert.False(game.Server.Player.HasPendingShowRewards);

			PopupManager.CloseAllPopups();
			OpenShowMenuAndPickTheElephant(game);
			// Picking a resting performer drops the pick again and opens the offer to skip its
			// rest.
			Assert.True(game.Until(() => CircusShowManager.Instance.SelectedCharsForShow.Count == 0, 1f));
			Assert.True(GameManager.GetGUIElement<GUICharacterSkipCooldown>().IsOpen);
		}
	}

	[Fact]
	public void WithoutCoinsTheShowCountdownIsNotSkipped()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// With no coins, the refusal comes from the client: the skip request is never sent.
			game.Server.Player.Coins = 0;
			game.Server.Player.ShowCooldownEnd = game.Server.Clock() + 600;
			Refresh(game);
			GUICircusShowNew menu = OpenShowMenuAndPickTheElephant(game);
			menu.OnClickSkipCooldown();
			GUISkipShowCooldown skip = GameManager.GetGUIElement<GUISkipShowCooldown>();
			Assert.True(game.Until(() => Field<GameObject>(skip, "buyButton").activeSelf, 5f));

			skip.OnClickBuy();
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.True(GameManager.GetGUIElement<GUINotEnoughCurrency>().IsOpen);
			Assert.DoesNotContain("circusshow__skipShowCooldown", game.Server.Calls);
			Assert.True(CircusShowManager.Instance.ShowCooldownTimer > 500f);
			Assert.False(CircusShowManager.ShowIsPlaying);
		}
	}

	[Fact]
	public void AShowWithoutPerformersDoesNotStart()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.OpenCircusShowMenu();
			// The button shows as disabled, but OnClickStartShow still sends the request and the
			// server starts nothing.
			UIButton start = Field<UIButton>(GUICircusShowNew.Instance, "buttonStartShow");
			Assert.False(start.isEnabled);
			GUICircusShowNew.Instance.OnClickStartShow();
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.Contains("circusshow__startCircusShow", game.Server.Calls);
			Assert.False(CircusShowManager.ShowIsPlaying);
			Assert.Equal(0, game.Server.Player.ShowCooldownEnd);
			Assert.False(game.Server.Player.HasPendingShowRewards);
		}
	}
}
