/*
 * Plays the events area through GameRun: the server player is seeded, the game loaded, screens
 * opened from their buttons or managers and clicked, and client and server figures compared.
 * Payment tests steer the store with NextPurchaseSucceeds; without it the store declines, as the
 * first payment test shows. They also inspect the list of calls the server received. Long waits
 * set Engine.FrameStep to one second and restore it afterwards. BuyFirstPackage opens the payment
 * window and buys its first item.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The events area's jobs as the player does them: the advent calendar, collect events, the
/// confetti fountain's chest, the dolphin show, the coin exchange, offers and payments.
/// </summary>
public class EventsJobTests
{
	[Fact]
	public void TodaysCalendarDoorGivesItsGift()
	{
		using (GameRun game = new GameRun())
		{
			// 450 points are enough here for the calendar to appear.
			game.Server.Player.Points = 450;
			Assert.True(game.Load());
			Assert.True(game.Until(() => CalendarManager.ActualCalendar != null, 10f));
			Object.FindObjectOfType<GUIAdventCalendarButton>().OnClickButton();
			GUICalendar calendar = GameManager.GetGUIElement<GUICalendar>();
			Assert.True(game.Until(() => calendar.IsOpen, 10f));
			int money = GameManager.Player.Money;
			// The door to open is the calendar's current one.
			CalendarManager.CalendarDoorData door = CalendarManager.ActualCalendar.Doors.Find(d => d.ID == CalendarManager.ActualCalendar.CurrentDoorID);
			calendar.GetComponentsInChildren<GUICalendarDoor>(true).First(d => d.Data == door).OnClickOpen();
			Assert.True(game.Until(() => door.IsOpen, 10f));
			GUIAdventCalendarItem gift = Assert.Single(calendar.GetComponentsInChildren<GUIAdventCalendarItem>());
			// Today's gift is 125 money, shown on the gift label and added on both sides.
			Assert.Equal("125", AccountScreen.Widget<UILabel>(gift, "labelAmount").text);
			Assert.Equal(money + 125, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			// Doors are numbered from 1, so door ID n is entry n - 1 in the server's list.
			Assert.True(game.Server.Player.Calendars[0].Doors[door.ID - 1].Opened);
			Assert.True(CalendarManager.ClicksBlocked);
			float blocked = Time.time;
			Assert.True(game.Until(() => !CalendarManager.ClicksBlocked, 10f));
			// Clicks stay blocked for five seconds, give or take one frame.
			Assert.InRange(Time.time - blocked, 5f - Engine.FrameStep, 5f + Engine.FrameStep);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void TheCalendarOpensAgainFromItsButtonAfterClosing()
	{
		using (GameRun game = new GameRun())
		{
			game.Server.Player.Points = 450;
			Assert.True(game.Load());
			Assert.True(game.Until(() => CalendarManager.ActualCalendar != null && CalendarManager.ForegroundPicture != null, 10f));
			GUICalendar calendar = GameManager.GetGUIElement<GUICalendar>();
			// Opening and closing twice checks that a closed calendar opens again from its button.
			for (int i = 0; i < 2; i++)
			{
				Object.FindObjectOfType<GUIAdventCalendarButton>().OnClickButton();
				Assert.True(game.Until(() => calendar.IsOpen, 5f));
				calendar.Close();
				Assert.True(game.Until(() => !calendar.IsOpen, 5f));
			}
		}
	}

	[Fact]
	public void DoubleCareEventOpensItsPopupAtLevelSixAndCareCountsTwice()
	{
		using (GameRun game = new GameRun())
		{
			// Points at LevelThresholds[5], the level six named in the test.
			game.Server.Player.Points = PlayerState.LevelThresholds[5];
			Assert.True(game.Load());
			// The game asks for the running offers when it comes back from the background.
			Engine.Pause(true);
			Engine.Pause(false);
			// The care event must be among the running offers with time left.
			Assert.True(game.Until(() => SpecialOfferManager.ActualOffers.Any(o => o.Name == PlayerState.CareEventID && o.TimeRemaining > 0), 5f));
			GUIDoubleCare popup = GameManager.GetGUIElement<GUIDoubleCare>();
			float step = Engine.FrameStep;
			// One second a frame lets the 150-second wait pass quickly; the popup comes only after
			// more than 120 seconds since the scene loaded.
			Engine.FrameStep = 1f;
			try
			{
				Assert.True(game.Until(() => popup.IsOpen, 150f));
			}
			finally
			{
				Engine.FrameStep = step;
			}
			Assert.True(GameManager.TimeSinceSceneLoad > 120f);
			popup.Close();

			BuildingManager.GetBuilding(ShowCareTests.Stable).ClickAction(false);
			Characters.Animals.GUIAnimalWindow window = GameManager.GetGUIElement<Characters.Animals.GUIAnimalWindow>();
			// The animal window shows its bonus label while the event runs.
			Assert.True(window.LblBonus.gameObject.activeSelf);
			// Presses the level-one care action with CharAction 1 by sending OnClick to its drag
			// button.
			window.GetComponentsInChildren<Characters.GUICharacterAction>().First(a => a.Action.CharAction == 1 && a.Action.PlayerLevel == 1).BtnDragDrop.SendMessage("OnClick");
			Inhabitant animal = game.Server.Player.Inhabitants[ShowCareTests.Stable];
			// One care action raises the training value to 2 on both sides, so care counts twice.
			Assert.True(game.Until(() => animal.TrainingValue == 2 && window.Model.TrainingValue == 2, 5f));
		}
	}

	[Fact]
	public void CollectEventMilestoneReachedIsRewardedWhenTheEventEnds()
	{
		using (GameRun game = new GameRun())
		{
			game.Server.Player.Points = 60;
			game.Server.Player.Stock[1] = 30;
			// Started seven days less ten seconds ago, so that its end falls within the
			// twenty-second wait below.
			game.Server.Player.StartEvents(game.Server.Clock() - 7 * 86400 + 10);
			Assert.True(game.Load());
			Assert.True(game.Until(() => EventManager.Events.Count > 0, 10f));
			EventManager.CollectEvent e = EventManager.Events.OfType<EventManager.CollectEvent>().Single();
			EventManager.OpenEventPage(e);
			GUIEventCollectOverview overview = GameManager.GetGUIElement<GUIEventCollectOverview>();
			overview.OnClickSpend();
			GUIEventCollectSpend spend = GameManager.GetGUIElement<GUIEventCollectSpend>();
			// Spending 20 of the 30 of item 1 leaves 10.
			spend.GetComponentInChildren<UIInput>(true).value = "20";
			spend.OnChangeInput();
			spend.OnClickSpend();
			Assert.True(game.Until(() => e.AmountCollected == 20, 10f));
			Assert.Equal(10, ProductionManager.GetItemAmount(1));
			Assert.Equal(20, game.Server.Player.Event(e.ID).Collected);
			GUIEventMilestoneElement[] milestones = overview.GetComponentsInChildren<GUIEventMilestoneElement>(true);
			// The reached milestone at 20 is drawn in CircusRed, while the unreached one at 50
			// stays white.
			Assert.Equal(GameManager.CircusRed, milestones.Single(m => m.CollectEventMilestone.Amount == 20).GetComponentInChildren<UILabel>(true).color);
			Assert.Equal(Color.white, milestones.Single(m => m.CollectEventMilestone.Amount == 50).GetComponentInChildren<UILabel>(true).color);

			Assert.True(game.Until(() => e.TimeRemaining <= 0, 20f));
			int money = GameManager.Player.Money;
			// After the end, the same page and spend button claim the reward: the event is removed
			// and 500 money is paid.
			EventManager.OpenEventPage(e);
			overview.OnClickSpend();
			Assert.True(game.Until(() => !EventManager.Events.Contains(e), 10f));
			Assert.Equal(money + 500, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
		}
	}

	[Fact]
	public void FullConfettiFountainOpensItsTreasureChest()
	{
		using (GameRun game = new GameRun())
		{
			// With 120 confetti the first chest becomes the current one.
			game.Server.Player.ConfettiCollected = 120;
			Assert.True(game.Load());
			Assert.True(game.Until(() => ConfettiManager.Instance.CurrentChestId == 1, 10f));
			GameManager.BuildingClick(BuildingConfettiFountain.Instance, false);
			GUIConfettiFountain screen = GameManager.GetGUIElement<GUIConfettiFountain>();
			// The chest is worth 2000 money.
			Assert.Contains(screen.GetComponentsInChildren<UILabel>(true), l => l.text == "2000");
			int money = GameManager.Player.Money;
			screen.OnClickCollect();
			Assert.True(game.Until(() => ConfettiManager.Instance.CurrentChestId == 2, 10f));
			// What the fountain's final animation calls when it ends.
			BuildingConfettiFountain.Instance.EndFinalAnimation();
			Assert.Equal(money + 2000, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			// Afterwards 20 confetti remain, against 150 needed for chest 2.
			Assert.Equal(20, ConfettiManager.Instance.ConfettiHave);
			Assert.Equal(150, ConfettiManager.Instance.ConfettiNeed);
		}
	}

	[Fact]
	public void DolphinShowTakesGoodsPlaysAndPaysItsSpectators()
	{
		using (GameRun game = new GameRun())
		{
			PlayerState player = game.Server.Player;
			player.Visitors = 60;
			player.Points = 130;
			player.Dolphin.RenovationStarted = true;
			player.Dolphin.RenovationDone = true;
			// UpdateDolphinShow sets the show up at the server clock; both items are then stocked
			// with 20.
			player.UpdateDolphinShow(game.Server.Clock());
			player.Stock[player.Dolphin.ItemA] = 20;
			player.Stock[player.Dolphin.ItemB] = 20;
			Assert.True(game.Load());
			DolphinShowManager show = DolphinShowManager.Instance;
			Assert.True(game.Until(() => show.CurrentShow != null, 10f));
			// Delivers exactly the amounts the show asks for; item A then drops by NeedA.
			show.DeliverItems(show.ItemNeededA.Amount, show.ItemNeededB.Amount);
			Assert.True(game.Until(() => show.ReadyForStart && player.Dolphin.Ready, 10f));
			Assert.Equal(20 - player.Dolphin.NeedA, ProductionManager.GetItemAmount(player.Dolphin.ItemA));
			show.OnClickBuilding();
			GUIDolphinShow screen = GameManager.GetGUIElement<GUIDolphinShow>();
			Assert.Contains(screen.GetComponentsInChildren<UILabel>(true), l => l.text == TranslationManager.GetTranslation("btn_start"));
			int money = GameManager.Player.Money;
			screen.OnClickOK();
			// Runs each skip button's onClick handlers directly.
			foreach (UIButton skip in show.GetComponentInChildren<UIButtonSkip>().GetComponentsInChildren<UIButton>())
			{
				EventDelegate.Execute(skip.onClick);
			}
			Assert.True(game.Until(() => !show.ShowIsPlaying, 30f));
			BuildingCharacter[] spectators = Object.FindObjectsOfType<BuildingCharacter>().Where(c => c.CollectPIN != null).ToArray();
			// Eight spectators carry a collect pin.
			Assert.Equal(8, spectators.Length);
			foreach (BuildingCharacter spectator in spectators)
			{
				// Each pin click collects one spectator; the show then counts 8 rewarded and pays
				// RewardMoney.
				EventDelegate.Execute(spectator.CollectPIN.InfoDisplayButton.onClick);
			}
			Assert.True(game.Until(() => show.CurrentShow.ShowStatus.Rewarded == 8, 20f));
			Assert.Equal(money + player.Dolphin.RewardMoney, GameManager.Player.Money);
			Assert.Equal(player.Money, GameManager.Player.Money);
		}
	}

	[Fact]
	public void MoneyShopExchangesDiamondsForMoney()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.GetGUIElement<GUIPlayerData>().OnClickCoinConvert();
			GUIMoneyShop shop = GameManager.GetGUIElement<GUIMoneyShop>();
			Assert.True(game.Until(() => shop.IsOpen, 10f));
			int money = GameManager.Player.Money;
			// The scene's placeholder item holds its bonus label directly, so a package without a
			// bonus hides its whole item; the first item is the first package all the same.
			shop.GetComponentsInChildren<GUIMoneyPackageItem>(true).First().OnClickPurchase();
			// Coins fall from 20 to 10 for 2500 money.
			Assert.True(game.Until(() => GameManager.Player.Coins == 10, 10f));
			Assert.Equal(money + 2500, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			Assert.Equal(10, game.Server.Player.Coins);
		}
	}

	[Fact]
	public void MoneyShopPackageDearerThanTheDiamondsIsRefused()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.GetGUIElement<GUIPlayerData>().OnClickCoinConvert();
			GUIMoneyShop shop = GameManager.GetGUIElement<GUIMoneyShop>();
			Assert.True(game.Until(() => shop.IsOpen, 10f));
			int money = GameManager.Player.Money;
			// The second package costs more diamonds than the 20 held, so the not-enough window
			// opens and no exchange call is sent.
			shop.GetComponentsInChildren<GUIMoneyPackageItem>(true).ElementAt(1).OnClickPurchase();
			game.Until(() => false, 1f);
			Assert.True(GameManager.GetGUIElement<GUINotEnoughCurrency>().IsOpen);
			Assert.DoesNotContain("user__exchangeCoinsPackage", game.Server.Calls);
			Assert.Equal(money, GameManager.Player.Money);
			Assert.Equal(20, game.Server.Player.Coins);
		}
	}

	[Fact]
	public void StructurePackBoughtWithDiamonds()
	{
		using (GameRun game = new GameRun())
		{
			game.Server.Player.Points = 20;
			game.Server.Player.Coins = 100;
			Assert.True(game.Load());
			// The pack is priced at 60 diamonds: 100 coins become 40 and 5 of item 20 are added.
			Assert.True(game.Until(() => SpecialOfferManager.ActualStructurePackOffer != null, 10f));
			SpecialOfferManager.Instance.OpenCurrentStructurePackageOfferPopup();
			GUIStructurePackOffer screen = GameManager.GetGUIElement<GUIStructurePackOffer>();
			Assert.Contains(screen.GetComponentsInChildren<UILabel>(true), l => l.text == "60");
			int tools = ProductionManager.GetItemAmount(20);
			screen.OnClickBuy();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIPaymentInfo>().IsOpen, 10f));
			Assert.Equal(40, GameManager.Player.Coins);
			Assert.Equal(40, game.Server.Player.Coins);
			Assert.Equal(tools + 5, ProductionManager.GetItemAmount(20));
			Assert.Equal(game.Server.Player.Amount(20), ProductionManager.GetItemAmount(20));
			Assert.True(game.Server.Player.StructurePack.Bought);
		}
	}

	[Fact]
	public void PaymentWindowPurchaseTheStoreDeclinesShowsTheErrorAndCreditsNothing()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// No purchase is set to succeed, so the store declines it.
			GUIPayment window = BuyFirstPackage(game);
			game.Until(() => false, 1f);
			Assert.False(window.IsOpen);
			// The decline shows the translated payment_errorPaymentDeclined in the only popup, and
			// no validation call reaches the server.
			Assert.Equal(TranslationManager.GetTranslation("payment_errorPaymentDeclined"), Object.FindObjectsOfType<Popup>().Single().Label.text);
			Assert.DoesNotContain(GameServer.PaymentValidationPath, game.Server.Calls);
			Assert.Equal(20, GameManager.Player.Coins);
			Assert.Empty(game.Server.Player.Purchases);
		}
	}

	[Fact]
	public void PaymentWindowPurchaseIsCreditedAfterValidation()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// Lets the store's next purchase of diamonds01 succeed.
			StandInStore.NextPurchaseSucceeds("diamonds01");
			BuyFirstPackage(game);
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIPaymentInfo>().IsOpen, 20f));
			// After validation coins go from 20 to 40, and the purchase is stored on the server
			// once.
			Assert.Equal(40, GameManager.Player.Coins);
			Assert.Equal(40, game.Server.Player.Coins);
			Assert.True(GameManager.Player.HasFirstPayment);
			Assert.Equal("diamonds01", game.Server.Player.Purchases.Single().PackageId);
			Assert.Single(game.Server.Calls, c => c == GameServer.PaymentValidationPath);
			// The update flag is cleared once the purchase is credited.
			Assert.False(GameManager.instance.GameServerUpdateInProgress);
		}
	}

	[Fact]
	public void APaymentServerOutOfReachIsReportedToTheGameServersErrorLog()
	{
		// Port 0 asks for a free port; stopping the listener right away leaves that address with
		// nothing listening on it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string closed = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		// The GameRun setup action points CIRCUS_PAYMENT_URL at that address before the game
		// starts.
		using (GameRun game = new GameRun(() => Environment.SetEnvironmentVariable("CIRCUS_PAYMENT_URL", closed)))
		{
			Assert.True(game.Load());
			StandInStore.NextPurchaseSucceeds("diamonds01");
			BuyFirstPackage(game);

			// The failed request is reported as an error naming the package, and nothing is
			// credited.
			Assert.True(game.Until(() => game.Server.ErrorReports.Count > 0, 10f));
			Assert.StartsWith("ERROR: Got a WWW error", game.Server.ErrorReports[0]);
			Assert.Contains("diamonds01", game.Server.ErrorReports[0]);
			Assert.Equal(20, GameManager.Player.Coins);
			Assert.Empty(game.Server.Player.Purchases);
		}
	}

	[Fact]
	public void PaymentCheckWithoutAConfirmedPurchaseCreditsNothingAndKeepsWaiting()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// Checks for payments when none was made: the afterPayment call is sent but brings
			// nothing.
			GameManager.CheckForNewPayments();
			Assert.True(game.Until(() => game.Server.Calls.Contains("user__afterPayment"), 10f));
			game.Until(() => false, 1f);
			// A second later the update is still in progress, coins stay at 20 and no first
			// payment is recorded.
			Assert.True(GameManager.instance.GameServerUpdateInProgress);
			Assert.False(GameManager.GetGUIElement<GUIPaymentInfo>().IsOpen);
			Assert.Equal(20, GameManager.Player.Coins);
			Assert.False(GameManager.Player.HasFirstPayment);
		}
	}

	private static GUIPayment BuyFirstPackage(GameRun game)
	{
		GameManager.GetGUIElement<GUIPlayerData>().OnClickPayment();
		GUIPayment window = GameManager.GetGUIElement<GUIPayment>();
		// Buying waits until the payment window is open and the payment system is initialized.
		Assert.True(game.Until(() => window.IsOpen && GameManager.Payment.IsInitialized, 10f));
		window.GetComponentsInChildren<GUIPaymentItem>().First().OnClickPurchase();
		return window;
	}
}
