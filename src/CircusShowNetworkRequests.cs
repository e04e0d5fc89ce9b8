using JsonWorkaround;

/// <summary>
/// The premium requests of the show round. Each sends the session id and hands the reply to
/// CircusShowManager: the round changes go to RoundChangedCallback, a show started for premium to
/// StartShowForPremiumCallback.
/// </summary>
public static class CircusShowNetworkRequests
{
	/// <summary>
	/// New shows at once, for RequestNewShowsPrice coins.
	/// </summary>
	public static void RequestNewShows()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("circusshow__requestNewShows", jsonTable, CircusShowManager.RoundChangedCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// More time for the current round, for ShowExtraTimePrice coins.
	/// </summary>
	public static void ExtendShowTime()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("circusshow__extendShowTime", jsonTable, CircusShowManager.RoundChangedCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Another show in place of the given one, for ShowSwitchPrice coins.
	/// </summary>
	public static void SwitchShow(int circusShowID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("showID", circusShowID);
		NetworkManager.AddRequest("circusshow__switchShow", jsonTable, CircusShowManager.RoundChangedCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Starts the given show with the owned protagonists for the show's PriceCoins, though others
	/// are missing.
	/// </summary>
	public static void StartCircusShowForCoins(int circusShowID, int[] characters)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("showID", circusShowID);
		jsonTable.Add("ids", characters);
		NetworkManager.AddRequest("circusshow__startCircusShowForCoins", jsonTable, CircusShowManager.StartShowForPremiumCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}
}
