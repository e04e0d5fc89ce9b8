using Characters;
using JsonWorkaround;

/// <summary>
/// The circus show: its overview with the performers of the stables and trailers, the start of a
/// show, its rewards and the countdown to the next show.
/// </summary>
public static partial class NetworkCallbacks
{
	/// <summary>
	/// Set when the overview had performers it could not place and was asked for once more.
	/// </summary>
	private static bool showOverviewAskedAgain;

	/// <summary>
	/// The show overview (circusshow__getAvailableInhabitants), asked for while the game loads and
	/// after every show. The care recipes of the performers ("careRecipes") are taken once the
	/// item config is known; then each stable and trailer that has no performer yet gets the one
	/// of its record in "inhabitants", the show state is applied, and the performers whose balloon
	/// bonus is ready ("bonusInhabitants", building ids) get their pin.
	/// While the game loads, the first overview comes before the item config; the performers it
	/// could not place are asked for once more, behind the config.
	/// </summary>
	public static void GetCircusShowOverviewCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		bool allPlaced = ShowLoadInhabitants(data);
		CircusShowManager.UpdateShowOverview(data);
		CircusCharacterManager.SpawnBalloonPins(data.GetArray("bonusInhabitants"));
		if (allPlaced)
		{
			showOverviewAskedAgain = false;
		}
		else if (!showOverviewAskedAgain)
		{
			showOverviewAskedAgain = true;
			NetworkRequests.GetCircusShowOverview();
		}
	}

	/// <summary>
	/// Takes the care recipes if they are not there yet and the items they use are known, and
	/// places the performers of the overview; false when the recipes or a performer could not be
	/// taken yet.
	/// </summary>
	private static bool ShowLoadInhabitants(JsonObject data)
	{
		bool allPlaced = true;
		JsonObject recipes = data.GetObject("careRecipes");
		if (recipes != null && CircusCharacterModel.AllActions.Count == 0)
		{
			if (ProductionManager.Items != null && ProductionManager.Items.Count > 0)
			{
				CircusCharacterNetworkCallbacks.OnLoadCharConfig(recipes);
			}
			else
			{
				allPlaced = false;
			}
		}
		JsonArray inhabitants = data.GetArray("inhabitants");
		// While a friend is visited the park shown is the friend's, whose stables keep their own
		// figures.
		if (inhabitants == null || GameManager.ActualVisitedFriendID.HasValue)
		{
			return allPlaced;
		}
		foreach (JsonObject inhabitant in inhabitants)
		{
			allPlaced &= CircusCharacterManager.LoadInhabitant(inhabitant);
		}
		return allPlaced;
	}

	/// <summary>
	/// The start of a show (circusshow__startCircusShow): the cutscene plays with the selected
	/// performers. A refusal ("warning": the countdown runs, a performer rests or trains) starts
	/// nothing and applies the show state the reply holds.
	/// </summary>
	public static void StartCircusShowCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			CircusShowManager.StartShowRefused(data);
			return;
		}
		CircusShowManager.StartShowCallback(data);
	}

	/// <summary>
	/// The rewards of the last show, or of the round (circusshow__getShowRewards): the show state,
	/// then the items and the new totals.
	/// </summary>
	public static void CollectRoundRewardsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			CircusShowManager.CollectRoundRewardsRefused(data);
			return;
		}
		CircusShowManager.CollectRoundRewardsCallback(data);
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
	}

	/// <summary>
	/// The coin price to end the countdown to the next show ("skipCooldownPrice"): the skip
	/// window's buy button shows it.
	/// </summary>
	public static void CircusShowSkipCooldownPriceCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		GameManager.GetGUIElement<GUISkipShowCooldown>().EnableButton(data.GetInt("skipCooldownPrice").Value);
	}

	/// <summary>
	/// The countdown to the next show was bought off: the coins, then the show state; a show
	/// waiting for the skip starts. A refusal (too few coins) only brings the totals.
	/// </summary>
	public static void CircusShowSkipCooldownCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		UpdateRepeatingData(data, false, false, false);
		if (ShowWarning(data))
		{
			return;
		}
		CircusShowManager.SkipShowCooldownCallback(data);
	}
}
