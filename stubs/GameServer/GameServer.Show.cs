// Stand-in for the game's server: the circus show (circusshow__*) and the care of the performers in
// the stables and trailers (care__*), answered from PlayerState.Show.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		/// <summary>Seconds a timer may still run when the client, whose clock lags a little, asks.</summary>
		private const double ShowTimerGrace = 2.0;

		/// <summary>
		/// The show overview: the round, the countdown, every performer with the care recipes
		/// they use, and the performers whose balloon bonus is ready.
		/// </summary>
		[Function("circusshow__getAvailableInhabitants")]
		private JToken ShowGetAvailableInhabitants(JObject request)
		{
			JObject reply = Player.ShowOverviewJson(new JObject(), Now);
			reply["careRecipes"] = PlayerState.CareRecipesJson();
			return reply;
		}

		/// <summary>
		/// Starts a show with one to four performers ("ids", their buildings). A round show they
		/// fulfil counts as started. The rewards wait for circusshow__getShowRewards.
		/// </summary>
		[Function("circusshow__startCircusShow")]
		private JToken ShowStartCircusShow(JObject request)
		{
			double now = Now;
			List<Inhabitant> performers = ShowPerformers(request, 1, now);
			Player.EnsureShowRound(now);
			string refusal = ShowStartRefusal(performers, now);
			if (refusal != null)
			{
				return ShowRefusal(refusal, performers, now);
			}
			Player.PerformShow(performers, Player.MatchRoundShow(performers), now);
			return ShowStarted(performers, now);
		}

		/// <summary>
		/// Starts a round show ("showID") for its coin price with the performers the player has
		/// of it ("ids", none or more).
		/// </summary>
		[Function("circusshow__startCircusShowForCoins")]
		private JToken ShowStartCircusShowForCoins(JObject request)
		{
			double now = Now;
			int showID = Int(request, "showID");
			List<Inhabitant> performers = ShowPerformers(request, 0, now);
			Player.EnsureShowRound(now);
			CircusShowState show = ShowFindRoundShow(showID);
			if (show == null)
			{
				return ShowRefusal("showNotFound", performers, now);
			}
			string refusal = show.Unlocked ? "showAlreadyStarted" : Player.Level < show.MinLevel ? "levelTooLow" : ShowStartRefusal(performers, now);
			if (refusal != null)
			{
				return ShowRefusal(refusal, performers, now);
			}
			if (!Player.Pay(0, show.PriceCoins))
			{
				return ShowRefusal("notEnoughCoins", performers, now);
			}
			Player.PerformShow(performers, show, now);
			return ShowStarted(performers, now);
		}

		/// <summary>
		/// Pays what the last shows earned; with nothing waiting, the reward of a round whose shows
		/// have all been started; with neither, an empty collection (the game asks each time the
		/// circus overview closes).
		/// </summary>
		[Function("circusshow__getShowRewards")]
		private JToken ShowGetShowRewards(JObject request)
		{
			double now = Now;
			JObject reply = new JObject();
			if (Player.HasPendingShowRewards)
			{
				Player.Money += Player.PendingShowMoney;
				Player.Coins += Player.PendingShowCoins;
				Player.Visitors += Player.PendingShowVisitors;
				foreach (KeyValuePair<int, int> item in Player.PendingShowItems)
				{
					Player.ChangeItem(reply, item.Key, item.Value);
				}
				Player.AddPoints(reply, Player.PendingShowPoints);
				Player.PendingShowMoney = 0;
				Player.PendingShowCoins = 0;
				Player.PendingShowVisitors = 0;
				Player.PendingShowPoints = 0;
				Player.PendingShowItems.Clear();
			}
			else if (Player.ShowRoundFinished && !Player.ShowRoundRewarded)
			{
				Player.Coins += Player.ShowRoundRewardCoins;
				Player.Money += Player.ShowRoundRewardMoney;
				Player.ShowRoundRewarded = true;
			}
			Player.EnsureShowRound(now);
			Player.ShowRoundJson(reply, now);
			return Player.Totals(reply);
		}

		[Function("circusshow__getShowCooldownSkipPrice")]
		private JToken ShowGetCooldownSkipPrice(JObject request)
		{
			return new JObject { { "skipCooldownPrice", PlayerState.ShowCoinsForSeconds(Player.ShowCooldownEnd - Now) } };
		}

		/// <summary>Ends the countdown to the next show for its coin price.</summary>
		[Function("circusshow__skipShowCooldown")]
		private JToken ShowSkipCooldown(JObject request)
		{
			double now = Now;
			Player.EnsureShowRound(now);
			if (!Player.Pay(0, PlayerState.ShowCoinsForSeconds(Player.ShowCooldownEnd - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.ShowCooldownEnd = Math.Min(Player.ShowCooldownEnd, now);
			return Player.Totals(Player.ShowRoundJson(new JObject(), now));
		}

		/// <summary>A new round of shows at once, for coins.</summary>
		[Function("circusshow__requestNewShows")]
		private JToken ShowRequestNewShows(JObject request)
		{
			double now = Now;
			if (!Player.Pay(0, PlayerState.NewShowsPrice))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.NewShowRound(now);
			return Player.Totals(Player.ShowRoundJson(new JObject(), now));
		}

		/// <summary>More time for the shows of the round, for coins.</summary>
		[Function("circusshow__extendShowTime")]
		private JToken ShowExtendTime(JObject request)
		{
			double now = Now;
			Player.EnsureShowRound(now);
			if (Player.ShowRoundFinished)
			{
				return Player.ShowRoundJson(Player.Warning("roundFinished"), now);
			}
			if (!Player.Pay(0, PlayerState.ShowExtraTimePrice))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.ShowRoundEnd += PlayerState.ShowRoundExtraTime;
			return Player.Totals(Player.ShowRoundJson(new JObject(), now));
		}

		/// <summary>Another show in place of one not started yet ("showID"), for coins.</summary>
		[Function("circusshow__switchShow")]
		private JToken ShowSwitchShow(JObject request)
		{
			double now = Now;
			int showID = Int(request, "showID");
			Player.EnsureShowRound(now);
			CircusShowState show = ShowFindRoundShow(showID);
			if (show == null || show.Unlocked)
			{
				return Player.ShowRoundJson(Player.Warning(show == null ? "showNotFound" : "showAlreadyStarted"), now);
			}
			if (!Player.Pay(0, PlayerState.SwitchShowPrice))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.RoundShows[Player.RoundShows.IndexOf(show)] = Player.MakeRoundShow(now);
			return Player.Totals(Player.ShowRoundJson(new JObject(), now));
		}

		/// <summary>
		/// A show of the round; null for one of an earlier round, badValue for an id never given.
		/// </summary>
		private CircusShowState ShowFindRoundShow(int showID)
		{
			Require(showID > 0 && showID < Player.NextShowID, "no show " + showID);
			return Player.RoundShows.FirstOrDefault(s => s.ID == showID);
		}

		/// <summary>The performers named by "ids": distinct, at least min and at most four.</summary>
		private List<Inhabitant> ShowPerformers(JObject request, int min, double now)
		{
			JArray ids = request["ids"] as JArray;
			Require(ids != null, "ids must be a list");
			List<int> buildings = new List<int>();
			foreach (JToken id in ids)
			{
				Require(id.Type == JTokenType.Integer, "ids must be numbers");
				buildings.Add((int)id);
			}
			Require(buildings.Count >= min && buildings.Count <= 4, "a show has one to four performers");
			Require(buildings.Distinct().Count() == buildings.Count, "a performer can appear only once");
			return buildings.Select(b => Player.GetInhabitant(b, now)).ToList();
		}

		/// <summary>Why a show cannot start now, or null: the countdown runs, or a performer rests or trains.</summary>
		private string ShowStartRefusal(List<Inhabitant> performers, double now)
		{
			if (Player.ShowCooldownEnd > now + ShowTimerGrace)
			{
				return "showCooldown";
			}
			if (performers.Any(p => p.InTraining))
			{
				return "characterInTraining";
			}
			if (performers.Any(p => p.CooldownEnd > now + ShowTimerGrace))
			{
				return "characterCooldown";
			}
			return null;
		}

		/// <summary>A refused start, with the round and the performers as they stand.</summary>
		private JObject ShowRefusal(string code, List<Inhabitant> performers, double now)
		{
			JObject reply = Player.ShowRoundJson(Player.Warning(code), now);
			reply["inhabitants"] = new JArray(performers.Select(p => Player.InhabitantJson(p, now)));
			return reply;
		}

		private JObject ShowStarted(List<Inhabitant> performers, double now)
		{
			JObject reply = Player.ShowRoundJson(new JObject(), now);
			reply["inhabitants"] = new JArray(performers.Select(p => Player.InhabitantJson(p, now)));
			return Player.Totals(reply);
		}

		/// <summary>The performer named by "uniqueID", its building's id.</summary>
		private Inhabitant CarePerformer(JObject request, double now)
		{
			return Player.GetInhabitant(Int(request, "uniqueID"), now);
		}

		/// <summary>A reply naming the performer's building and carrying its record.</summary>
		private JObject CareReply(Inhabitant inhabitant, double now)
		{
			return new JObject { { "uniqueID", inhabitant.BuildingID }, { "inhabitant", Player.InhabitantJson(inhabitant, now) } };
		}

		/// <summary>A refusal that names the performer's building, as the training replies need.</summary>
		private JObject CareWarning(string code, Inhabitant inhabitant)
		{
			JObject reply = Player.Warning(code);
			reply["uniqueID"] = inhabitant.BuildingID;
			return reply;
		}

		/// <summary>A care recipe ("recipeID") of the performer's building type.</summary>
		private CareRecipe CarePerformerRecipe(JObject request, Inhabitant inhabitant)
		{
			CareRecipe recipe = PlayerState.FindCareRecipe(Int(request, "recipeID"));
			Require(recipe != null && recipe.StructureType == inhabitant.StructureType, "the recipe is not one of this performer");
			return recipe;
		}

		/// <summary>Names the performer; a name that is empty or longer than 20 letters is refused.</summary>
		[Function("care__renameInhabitant")]
		private JToken CareRenameInhabitant(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			string name = Text(request, "name").Trim();
			if (name.Length == 0 || name.Length > 20)
			{
				JObject refusal = CareWarning("invalidName", inhabitant);
				refusal["inhabitant"] = Player.InhabitantJson(inhabitant, now);
				return refusal;
			}
			inhabitant.Name = name;
			return CareReply(inhabitant, now);
		}

		/// <summary>
		/// A care recipe ("recipeID") for the performer: feeding or grooming takes its item (or
		/// coins with "coins" 1) and makes the performer happier and readier to train (twice as
		/// much during the double-care event); a training recipe starts the training for its money
		/// (or coins).
		/// </summary>
		[Function("care__doAction")]
		private JToken CareDoAction(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			CareRecipe recipe = CarePerformerRecipe(request, inhabitant);
			bool premium = Flag(request, "coins");
			if (Player.Level < recipe.PlayerLevel)
			{
				return Player.Warning("levelTooLow");
			}
			if (inhabitant.InTraining)
			{
				return Player.Warning("characterInTraining");
			}
			if (recipe.Action == 3)
			{
				return CareStartTraining(inhabitant, recipe, premium, now);
			}
			double timer = recipe.Action == 1 ? inhabitant.NextFeeding : inhabitant.NextGrooming;
			if (timer > now + ShowTimerGrace)
			{
				return Player.Warning("actionNotReady");
			}
			double happiness = PlayerState.CurrentHappiness(inhabitant, now);
			if (Math.Ceiling(happiness) >= 100)
			{
				return Player.Warning("fullHappiness");
			}
			JObject reply = new JObject();
			if (premium)
			{
				if (!Player.Pay(0, PlayerState.CareRecipeCoinPrice(recipe)))
				{
					return Player.Warning("notEnoughCoins");
				}
			}
			else
			{
				// The client offers the recipe for coins when the item has run out.
				if (Player.Amount(recipe.Item) < 1)
				{
					return Player.Warning("last crop");
				}
				if (!Player.Pay(recipe.Money, 0))
				{
					return Player.Warning("notEnoughMoney");
				}
				Player.ChangeItem(reply, recipe.Item, -1);
			}
			PlayerState.SetHappiness(inhabitant, happiness + recipe.Happiness, now);
			if (inhabitant.Happiness >= 100)
			{
				inhabitant.BonusReady = true;
			}
			if (recipe.Action == 1)
			{
				inhabitant.NextFeeding = now + recipe.Time;
			}
			else
			{
				inhabitant.NextGrooming = now + recipe.Time;
			}
			inhabitant.TrainingValue = Math.Min(PlayerState.TrainingValueRequired(inhabitant), inhabitant.TrainingValue + (Player.DoubleCare(now) ? 2 : 1));
			Player.AddPoints(reply, recipe.Points);
			reply["uniqueID"] = inhabitant.BuildingID;
			reply["inhabitant"] = Player.InhabitantJson(inhabitant, now);
			return Player.Totals(reply);
		}

		/// <summary>Starts the training of the performer's next level once it has had enough care.</summary>
		private JObject CareStartTraining(Inhabitant inhabitant, CareRecipe recipe, bool premium, double now)
		{
			CareRecipe next = PlayerState.TrainingRecipe(inhabitant);
			if (next == null || next.ID != recipe.ID)
			{
				return Player.Warning("wrongTraining");
			}
			if (inhabitant.TrainingValue < PlayerState.TrainingValueRequired(inhabitant))
			{
				return Player.Warning("notEnoughCare");
			}
			if (premium ? !Player.Pay(0, PlayerState.CareRecipeCoinPrice(recipe)) : !Player.Pay(recipe.Money, 0))
			{
				return Player.Warning(premium ? "notEnoughCoins" : "notEnoughMoney");
			}
			inhabitant.InTraining = true;
			inhabitant.TrainingEnd = now + recipe.Time;
			return Player.Totals(CareReply(inhabitant, now));
		}

		/// <summary>The performer's training is over: it reaches the next level.</summary>
		[Function("care__finishTraining")]
		private JToken CareFinishTraining(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			if (!inhabitant.InTraining)
			{
				return CareWarning("notInTraining", inhabitant);
			}
			if (inhabitant.TrainingEnd > now + ShowTimerGrace)
			{
				return CareWarning("trainingNotFinished", inhabitant);
			}
			return CareLevelUp(inhabitant, now);
		}

		/// <summary>The performer reaches the next level at once, for coins, however much care it has had.</summary>
		[Function("care__superTraining")]
		private JToken CareSuperTraining(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			if (inhabitant.InTraining)
			{
				return CareWarning("characterInTraining", inhabitant);
			}
			if (PlayerState.TrainingRecipe(inhabitant) == null)
			{
				return CareWarning("maxLevel", inhabitant);
			}
			if (!Player.Pay(0, PlayerState.SuperTrainingPrice(inhabitant)))
			{
				return CareWarning("notEnoughCoins", inhabitant);
			}
			return CareLevelUp(inhabitant, now);
		}

		/// <summary>The next level with the training's points; "model" is the building's new look.</summary>
		private JObject CareLevelUp(Inhabitant inhabitant, double now)
		{
			CareRecipe training = PlayerState.TrainingRecipe(inhabitant);
			inhabitant.Level++;
			inhabitant.TrainingValue = 0;
			inhabitant.InTraining = false;
			inhabitant.TrainingEnd = 0;
			JObject reply = CareReply(inhabitant, now);
			if (training != null)
			{
				Player.AddPoints(reply, training.Points);
			}
			reply["model"] = PlayerState.BuildingModel(inhabitant);
			return Player.Totals(reply);
		}

		[Function("care__getSuperTrainingCost")]
		private JToken CareGetSuperTrainingCost(JObject request)
		{
			Inhabitant inhabitant = CarePerformer(request, Now);
			return new JObject { { "uniqueID", inhabitant.BuildingID }, { "superTrainingCoins", PlayerState.SuperTrainingPrice(inhabitant) } };
		}

		/// <summary>The coins to end a running training now (0 when it is over already).</summary>
		[Function("care__instantTrainingPrice")]
		private JToken CareInstantTrainingPrice(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			JObject reply = CareReply(inhabitant, now);
			reply["coinPrice"] = inhabitant.InTraining ? PlayerState.ShowCoinsForSeconds(inhabitant.TrainingEnd - now) : 0;
			return reply;
		}

		/// <summary>Ends a running training now for coins; the level follows with care__finishTraining.</summary>
		[Function("care__instantTrain")]
		private JToken CareInstantTrain(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			if (!inhabitant.InTraining)
			{
				return CareWarning("notInTraining", inhabitant);
			}
			if (!Player.Pay(0, PlayerState.ShowCoinsForSeconds(inhabitant.TrainingEnd - now)))
			{
				return CareWarning("notEnoughCoins", inhabitant);
			}
			inhabitant.TrainingEnd = Math.Min(inhabitant.TrainingEnd, now);
			return Player.Totals(CareReply(inhabitant, now));
		}

		/// <summary>The coins that stand in for a recipe's item, or for a training's money.</summary>
		[Function("care__getRecipeCoinsPrice")]
		private JToken CareGetRecipeCoinsPrice(JObject request)
		{
			Inhabitant inhabitant = CarePerformer(request, Now);
			CareRecipe recipe = CarePerformerRecipe(request, inhabitant);
			return new JObject { { "uniqueID", inhabitant.BuildingID }, { "itemCoinPrice", PlayerState.CareRecipeCoinPrice(recipe) } };
		}

		[Function("care__getSkipCooldownPrice")]
		private JToken CareGetSkipCooldownPrice(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			return new JObject { { "uniqueID", inhabitant.BuildingID }, { "skipCooldownPrice", PlayerState.ShowCoinsForSeconds(inhabitant.CooldownEnd - now) } };
		}

		/// <summary>Ends the rest of a performer after a show, for coins.</summary>
		[Function("care__skipCooldown")]
		private JToken CareSkipCooldown(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			if (!Player.Pay(0, PlayerState.ShowCoinsForSeconds(inhabitant.CooldownEnd - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			inhabitant.CooldownEnd = Math.Min(inhabitant.CooldownEnd, now);
			return Player.Totals(CareReply(inhabitant, now));
		}

		/// <summary>The coins to make a feed or groom recipe available again before its time.</summary>
		[Function("care__getEnableActionPrice")]
		private JToken CareGetEnableActionPrice(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			CareRecipe recipe = CarePerformerRecipe(request, inhabitant);
			Require(recipe.Action == 1 || recipe.Action == 2, "only feeding and grooming wait for their time");
			return new JObject { { "uniqueID", inhabitant.BuildingID }, { "getEnableActionPrice", PlayerState.ShowCoinsForSeconds(CareTimer(inhabitant, recipe) - now) } };
		}

		/// <summary>Makes a feed or groom recipe available again now, for coins.</summary>
		[Function("care__enableAction")]
		private JToken CareEnableAction(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			CareRecipe recipe = CarePerformerRecipe(request, inhabitant);
			Require(recipe.Action == 1 || recipe.Action == 2, "only feeding and grooming wait for their time");
			if (!Player.Pay(0, PlayerState.ShowCoinsForSeconds(CareTimer(inhabitant, recipe) - now)))
			{
				return Player.Warning("notEnoughCoins");
			}
			if (recipe.Action == 1)
			{
				inhabitant.NextFeeding = Math.Min(inhabitant.NextFeeding, now);
			}
			else
			{
				inhabitant.NextGrooming = Math.Min(inhabitant.NextGrooming, now);
			}
			return Player.Totals(CareReply(inhabitant, now));
		}

		private static double CareTimer(Inhabitant inhabitant, CareRecipe recipe)
		{
			return recipe.Action == 1 ? inhabitant.NextFeeding : inhabitant.NextGrooming;
		}

		/// <summary>
		/// The balloon bonus of a performer that care has made fully happy: balloons with money,
		/// points or an item, more of them for higher levels, each to be caught within its time.
		/// </summary>
		[Function("care__createBonus")]
		private JToken CareCreateBonus(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			if (!inhabitant.BonusReady)
			{
				return CareWarning("noBonus", inhabitant);
			}
			if (inhabitant.InTraining)
			{
				return CareWarning("characterInTraining", inhabitant);
			}
			inhabitant.BonusReady = false;
			inhabitant.Bonus.RemoveAll(b => b.Expires < now);
			Random random = new Random(Player.ID * 31 + inhabitant.BuildingID * 977 + Player.NextBonusID);
			List<ItemConfig> items = Player.ShowRewardItems();
			int count = 3 + Math.Min(3, inhabitant.Level / 3);
			JArray balloons = new JArray();
			for (int i = 0; i < count; i++)
			{
				BonusBalloon balloon = new BonusBalloon { ID = Player.NextBonusID++, TimeLimit = PlayerState.BalloonTimeLimit };
				balloon.Expires = now + balloon.TimeLimit + 10;
				int kind = random.Next(items.Count > 0 ? 3 : 2);
				if (kind == 0)
				{
					balloon.Type = "money";
					balloon.Amount = 10 + 10 * inhabitant.Level;
				}
				else if (kind == 1)
				{
					balloon.Type = "points";
					balloon.Amount = 2 + 2 * inhabitant.Level;
				}
				else
				{
					balloon.Type = "item";
					balloon.ItemID = items[random.Next(items.Count)].ID;
					balloon.Amount = 1;
				}
				inhabitant.Bonus.Add(balloon);
				balloons.Add(new JObject
				{
					{ "bonusID", balloon.ID },
					{ "type", balloon.Type },
					{ "amount", balloon.Amount },
					{ "typeID", balloon.ItemID },
					{ "timelimit", balloon.TimeLimit }
				});
			}
			JObject reply = CareReply(inhabitant, now);
			reply["inhabitantBonus"] = balloons;
			return reply;
		}

		/// <summary>A caught balloon ("bonusID") of the performer's bonus gives its reward.</summary>
		[Function("care__receiveBonus")]
		private JToken CareReceiveBonus(JObject request)
		{
			double now = Now;
			Inhabitant inhabitant = CarePerformer(request, now);
			int bonusID = Int(request, "bonusID");
			Require(bonusID > 0 && bonusID < Player.NextBonusID, "no balloon " + bonusID);
			BonusBalloon balloon = inhabitant.Bonus.FirstOrDefault(b => b.ID == bonusID);
			if (balloon == null || balloon.Expires < now)
			{
				inhabitant.Bonus.RemoveAll(b => b.Expires < now);
				return Player.Warning("bonusExpired");
			}
			inhabitant.Bonus.Remove(balloon);
			JObject reply = new JObject();
			switch (balloon.Type)
			{
				case "money":
					Player.Money += balloon.Amount;
					break;
				case "points":
					Player.AddPoints(reply, balloon.Amount);
					break;
				default:
					Player.ChangeItem(reply, balloon.ItemID, balloon.Amount);
					break;
			}
			return Player.Totals(reply);
		}
	}
}
