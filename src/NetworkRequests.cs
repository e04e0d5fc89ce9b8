/*
 * Builds the JSON payload for each server call the game makes and hands it to
 * NetworkManager.AddRequest, together with the request name, the NetworkCallbacks handler for the
 * reply and a cancel-check type. Nearly every payload carries the session value
 * GameManager.TestuserID under "ssid". A few payloads take values from other global state, such as
 * TradingManager.CurrentTrading, BuildingManager.Buildings and PlayerPrefs. Some production
 * actions are not sent at once but collected in a shared static list: AddBatchedRequest appends to
 * it, Update flushes it after two seconds without new entries, and SendBatchedRequests wraps it in
 * one "batch__processCalls" request. Request names pair a group and an action around a double
 * underscore, and several methods share a request name or a callback while differing only in their
 * keys.
 */
using System;
using System.Collections.Generic;
using JsonWorkaround;
using UnityEngine;

/// <summary>
/// Unity component whose only per-frame work is the batch timer in Update. The request methods are
/// static, so they can be called without an instance. Queued batch entries are flushed by time only
/// while at least one instance is active and receiving Update calls; otherwise they wait until
/// something calls SendBatchedRequests.
/// </summary>
public class NetworkRequests : MonoBehaviour
{
	/// <summary>
	/// Seconds since the last batch entry was added or the batch was sent. Update adds
	/// Time.deltaTime only while entries are waiting, and AddBatchedRequest and SendBatchedRequests
	/// reset it to zero. Being static, it is shared by every instance, so each active instance adds
	/// its own delta per frame; with two active instances the two-second limit is reached after
	/// about one second.
	/// </summary>
	private static float RequestBatchTimer = 0f;

	/// <summary>
	/// Pending batch entries in the order they were added. Each entry is a table with "request",
	/// "requestID" and "data" keys. The list is static and readonly, so one list serves all callers
	/// for the whole run and is only ever emptied, never replaced.
	/// </summary>
	private static readonly JsonArray RequestBatchList = new JsonArray();

	/// <summary>
	/// True while at least one entry is waiting to be sent. ProduceItemForPremium checks it so that
	/// it can flush queued work before sending its own request.
	/// </summary>
	public static bool RequestBatchInProgress
	{
		get
		{
			return RequestBatchList.Count > 0;
		}
	}

	/// <summary>
	/// Sends every queued entry as one request. The session ssid goes once at the top level and the
	/// entries go under "requests". After the hand-off the list is emptied and the timer reset, so
	/// the next entry starts a fresh batch whose requestID numbering begins again at 0. With
	/// nothing queued, no request is made, so the method may be called at any time.
	/// </summary>
	public static void SendBatchedRequests()
	{
		// The guard keeps a batch request with an empty "requests" array from being queued.
		if (RequestBatchList.Count > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			jsonTable.Add("requests", RequestBatchList);
			// The reply for the whole batch goes to SendBatchedRequestsCallback; the individual
			// entries have no callbacks of their own.
			NetworkManager.AddRequest("batch__processCalls", jsonTable, NetworkCallbacks.SendBatchedRequestsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
			// Once the list is empty, RequestBatchInProgress turns false and Update stops adding
			// to the timer.
			RequestBatchList.Clear();
			RequestBatchTimer = 0f;
		}
	}

	/// <summary>
	/// Queues one server call for the next batch instead of sending it. The entry holds the
	/// function name, a requestID equal to the list length before the add, and the caller's
	/// parameters under "data". Example: with two entries pending, a new entry gets requestID 2;
	/// after a send the next entry gets 0 again. Entries carry no ssid of their own, because
	/// SendBatchedRequests adds it once to the envelope.
	/// </summary>
	public static void AddBatchedRequest(JsonTable parameter, string functionName)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("request", functionName);
		jsonTable.Add("requestID", RequestBatchList.Count);
		jsonTable.Add("data", parameter);
		RequestBatchList.Add(jsonTable);
		// Resetting on every add makes the two-second wait count from the latest entry, so adds
		// arriving less than two seconds apart keep postponing the send. Example: entries added at
		// 0 s and 1.5 s are sent together in the first frame after about 3.5 s.
		RequestBatchTimer = 0f;
	}

	/// <summary>
	/// Runs the time-based flush. The timer only advances while entries are waiting, so an idle
	/// batch costs nothing each frame.
	/// </summary>
	private void Update()
	{
		if (RequestBatchList.Count > 0)
		{
			RequestBatchTimer += Time.deltaTime;
			// The comparison is strictly greater than two seconds and is checked once per frame,
			// so the actual delay is two seconds plus up to one frame time.
			if (RequestBatchTimer > 2f)
			{
				SendBatchedRequests();
			}
		}
	}

	/// <summary>
	/// Device-based login. An ssid that is null or shorter than five characters is replaced by a
	/// fresh GUID, and the resulting value is sent as "deviceID" together with the common client
	/// details from GetLoginMainParameter. The reply goes to LoginCallback.
	/// </summary>
	public static void Login(string ssid)
	{
		// The null check comes first, so a null ssid never reaches the Length access.
		if (ssid == null || ssid.Length < 5)
		{
			// The "N" format gives 32 hexadecimal digits with no hyphens. The new value is only
			// placed in the request; this method does not store it, so a later call without a
			// valid ssid generates a different one.
			ssid = Guid.NewGuid().ToString("N");
		}
		JsonTable loginMainParameter = GetLoginMainParameter();
		loginMainParameter.Add("deviceID", ssid);
		NetworkManager.AddRequest("user__login", loginMainParameter, NetworkCallbacks.LoginCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Name-and-password login on the same "user__login" request as the device login. The two forms
	/// differ only in the keys they add and in the callback, which here is
	/// LoginDifferentDeviceCallback instead of LoginCallback.
	/// </summary>
	public static void Login(string name, string password)
	{
		JsonTable loginMainParameter = GetLoginMainParameter();
		loginMainParameter.Add("name", name);
		loginMainParameter.Add("password", password);
		NetworkManager.AddRequest("user__login", loginMainParameter, NetworkCallbacks.LoginDifferentDeviceCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Builds the fields shared by both login requests: server and client versions, time zone,
	/// language, platform and device model. Callers add their identity keys afterwards. No ssid is
	/// included, since login happens before a session value is used.
	/// </summary>
	private static JsonTable GetLoginMainParameter()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("version", GameManager.ServerVersion);
		jsonTable.Add("clientVersion", GameManager.ClientVersion);
		jsonTable.Add("timezone", TimeAddon.GetCurrentTimeZone());
		// The enums are sent by name, for example SystemLanguage.English becomes "English" and
		// RuntimePlatform.Android becomes "Android".
		jsonTable.Add("lang", Application.systemLanguage.ToString());
		jsonTable.Add("os", Application.platform.ToString());
		jsonTable.Add("device", SystemInfo.deviceModel);
		return jsonTable;
	}

	/// <summary>
	/// Sends the new password for the current session through the "user__registerAccount" request;
	/// the reply goes to ChangePasswordCallback.
	/// </summary>
	public static void ChangePassword(string password)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("password", password);
		NetworkManager.AddRequest("user__registerAccount", jsonTable, NetworkCallbacks.ChangePasswordCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends the current ssid with a name and password. MigrateAccount sends the same three keys
	/// and differs only in request name and callback, so a change to the key names must be made in
	/// both.
	/// </summary>
	public static void CheckLoginData(string username, string password)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("name", username);
		jsonTable.Add("password", password);
		NetworkManager.AddRequest("user__checkLoginData", jsonTable, NetworkCallbacks.CheckLoginDataCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	public static void MigrateAccount(string username, string password)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("name", username);
		jsonTable.Add("password", password);
		NetworkManager.AddRequest("portal__migrateAccount", jsonTable, NetworkCallbacks.MigrateAccountCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Requests removal of the account for the current session; the only key is the ssid.
	/// </summary>
	public static void PortalDeleteAccount()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("portal__removeAccount", jsonTable, NetworkCallbacks.PortalDeleteAccountCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Asks for a payment address for the current session; the reply is handled by
	/// PortalGetPayURLCallback.
	/// </summary>
	public static void PortalGetPayURL()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("portal__getPayURL", jsonTable, NetworkCallbacks.PortalGetPayURLCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Requests the texts for one language; this payload carries only the language, with no ssid.
	/// </summary>
	public static void GetTranslation(string language)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("lang", language);
		NetworkManager.AddRequest("user__getTranslation", jsonTable, NetworkCallbacks.GetTranslationCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		// The language is applied locally right after the request is queued, not in the callback,
		// so the local setting changes before the translation reply arrives.
		TranslationManager.SetLanguage(language);
	}

	/// <summary>
	/// Sends "user__initializeFarm". GetFarmBuildings sends the different name "user__initFarm", so
	/// the two are easy to confuse when editing.
	/// </summary>
	public static void InitializeFarm()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__initializeFarm", jsonTable, NetworkCallbacks.InitializeFarmCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Starts the game state load for the current session with "user__initGame".
	/// </summary>
	public static void InitializeGame()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__initGame", jsonTable, NetworkCallbacks.InitializeGameCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Requests the profile of the current session's player; the reply goes to
	/// GetUserProfileCallback.
	/// </summary>
	public static void GetUserProfile()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getProfile", jsonTable, NetworkCallbacks.GetUserProfileCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "user__getProfileStats". GetUserStatsWithoutOpeningWindow sends the same name and
	/// payload, and only the callback chosen differs.
	/// </summary>
	public static void GetUserStats()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getProfileStats", jsonTable, NetworkCallbacks.GetUserStatsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Same request as GetUserStats, with the reply routed to GetUserStatsCallbackWithoutWin
	/// instead.
	/// </summary>
	public static void GetUserStatsWithoutOpeningWindow()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getProfileStats", jsonTable, NetworkCallbacks.GetUserStatsCallbackWithoutWin, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches all tip settings; SetTipSetting changes one of them.
	/// </summary>
	public static void GetTipSettings()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("tip__getTipSettings", jsonTable, NetworkCallbacks.GetTipSettingsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends one tip type with its integer setting under "type" and "setting", passing Precise as
	/// the cancel-check type instead of the Similar used by most methods here.
	/// </summary>
	public static void SetTipSetting(string tipType, int value)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("type", tipType);
		jsonTable.Add("setting", value);
		NetworkManager.AddRequest("tip__setTipSetting", jsonTable, NetworkCallbacks.SetTipSettingCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Sends the new name under "name". This method and ChangeUserAvatar pass Nothing as the
	/// cancel-check type.
	/// </summary>
	public static void ChangeUserName(string newName)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("name", newName);
		NetworkManager.AddRequest("user__changeName", jsonTable, NetworkCallbacks.ChangeUserNameCallback, NetworkManager.RequestCancelCheckTypes.Nothing);
	}

	/// <summary>
	/// The avatar is sent as the index the caller chose, under the key "avatar".
	/// </summary>
	public static void ChangeUserAvatar(int index)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("avatar", index);
		NetworkManager.AddRequest("user__changeAvatar", jsonTable, NetworkCallbacks.ChangeUserAvatarCallback, NetworkManager.RequestCancelCheckTypes.Nothing);
	}

	/// <summary>
	/// Sends "user__initOverview"; the reply goes to GetFarmOverviewCallback.
	/// </summary>
	public static void GetFarmOverview()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__initOverview", jsonTable, NetworkCallbacks.GetFarmOverviewCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "user__initFarm"; InitializeFarm uses a different request name.
	/// </summary>
	public static void GetFarmBuildings()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__initFarm", jsonTable, NetworkCallbacks.GetFarmBuildingsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends nothing when there is no ssid yet, so it can be called before login without queuing a
	/// request. The overload taking onStart has no such check and always sends.
	/// </summary>
	public static void GetUserStatusUpdate()
	{
		if (!string.IsNullOrEmpty(GameManager.TestuserID))
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			NetworkManager.AddRequest("user__statusUpdate", jsonTable, NetworkCallbacks.GetUserStatusUpdateCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// Sends the ssid together with the platform name, formatted as in the login payload, under
	/// "os".
	/// </summary>
	public static void RefreshLoginTimer()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("os", Application.platform.ToString());
		NetworkManager.AddRequest("user__refreshLT", jsonTable, NetworkCallbacks.RefreshLoginTimerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Requests a refresh of the game state for the current session, answered by
	/// RefreshGameStateCallback.
	/// </summary>
	public static void RefreshGameState()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__refreshGamestate", jsonTable, NetworkCallbacks.RefreshGameStateCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Same request name and callback as the parameterless overload, adding the onStart flag as a
	/// boolean.
	/// </summary>
	public static void GetUserStatusUpdate(bool onStart)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("onStart", onStart);
		NetworkManager.AddRequest("user__statusUpdate", jsonTable, NetworkCallbacks.GetUserStatusUpdateCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// statValue defaults to 1, so SaveStat("x") reports one occurrence and SaveStat("x", 5)
	/// reports five under "number". Precise is passed as the cancel-check type.
	/// </summary>
	public static void SaveStat(string statType, int statValue = 1)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("type", statType);
		jsonTable.Add("number", statValue);
		NetworkManager.AddRequest("stats__saveStat", jsonTable, NetworkCallbacks.SaveStatCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Builds an error report with device, memory and version details plus
	/// NetworkManager.LastRequest and LastCallback, which give the last network activity before the
	/// error. The user ID is added only when GameManager.Player is set, so reports sent before a
	/// player exists leave it out.
	/// </summary>
	public static void LogError(string error)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		if (GameManager.Player != null)
		{
			jsonTable.Add("userid", GameManager.Player.ID);
		}
		jsonTable.Add("error", error);
		// string.Concat joins the two enum names with a space, for example "Handheld Android".
		jsonTable.Add("platform", string.Concat(SystemInfo.deviceType, " ", Application.platform));
		jsonTable.Add("device", SystemInfo.deviceModel);
		// Produces text such as "4x <processor type> 3072 MB"; SystemInfo.systemMemorySize is
		// reported in megabytes.
		jsonTable.Add("processor", string.Concat(SystemInfo.processorCount, "x ", SystemInfo.processorType, " ", SystemInfo.systemMemorySize, " MB"));
		jsonTable.Add("clientVersion", GameManager.ClientVersion);
		jsonTable.Add("serverVersion", GameManager.ServerVersion);
		jsonTable.Add("lastRequest", NetworkManager.LastRequest);
		jsonTable.Add("lastCallback", NetworkManager.LastCallback);
		NetworkManager.AddRequest("user__logError", jsonTable, NetworkCallbacks.LogErrorCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the shop contents for the current session.
	/// </summary>
	public static void GetShopInventory()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("shop__getShopInventory", jsonTable, NetworkCallbacks.GetShopInventoryCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The shop entry is identified by a string ID under "id". BuyBuilding uses the same key and
	/// type.
	/// </summary>
	public static void GetShopBuildingInfo(string id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", id);
		NetworkManager.AddRequest("shop__getInfo", jsonTable, NetworkCallbacks.GetShopBuildingInfoCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Buys the shop entry with the given string ID through "shop__buyShopItem"; the reply goes to
	/// BuyBuildingCallback.
	/// </summary>
	public static void BuyBuilding(string id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", id);
		NetworkManager.AddRequest("shop__buyShopItem", jsonTable, NetworkCallbacks.BuyBuildingCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The building is sent under "id". UpgradeBuildingForCoins sends the same payload to another
	/// request name and shares UpgradeBuildingCallback, so one handler serves both payment paths.
	/// </summary>
	public static void UpgradeBuilding(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", buildingID);
		NetworkManager.AddRequest("buildmode__upgrade", jsonTable, NetworkCallbacks.UpgradeBuildingCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid version of UpgradeBuilding, with the same keys and callback.
	/// </summary>
	public static void UpgradeBuildingForCoins(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", buildingID);
		NetworkManager.AddRequest("buildmode__upgradeForCoins", jsonTable, NetworkCallbacks.UpgradeBuildingCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Booth slot upgrades send the building under "uniqueID", not "id" as the building upgrades
	/// do. The coin version below shares UpgradeBoothSlotCallback.
	/// </summary>
	public static void UpgradeBoothSlot(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("booth__capacityUpgrade", jsonTable, NetworkCallbacks.UpgradeBoothSlotCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid version of UpgradeBoothSlot, with the same key and callback.
	/// </summary>
	public static void UpgradeBoothSlotForCoins(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("booth__capacityUpgradeForCoins", jsonTable, NetworkCallbacks.UpgradeBoothSlotCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches sale information for the animal building before SellAnimal; both send the building
	/// under "uniqueID".
	/// </summary>
	public static void GetSellAnimalInfo(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("shop__sellAnimalInfo", jsonTable, NetworkCallbacks.GetSellAnimalInfoCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sells the animal building identified by "uniqueID"; the reply goes to SellAnimalCallback.
	/// </summary>
	public static void SellAnimal(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("shop__sellAnimal", jsonTable, NetworkCallbacks.SellAnimalCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends the building's new x and y position and direction as given by the caller. Nothing is
	/// passed as the cancel-check type.
	/// </summary>
	public static void MoveBuilding(int id, int x, int y, int dir)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", id);
		jsonTable.Add("x", x);
		jsonTable.Add("y", y);
		jsonTable.Add("dir", dir);
		NetworkManager.AddRequest("buildmode__moveObject", jsonTable, NetworkCallbacks.MoveBuildingCallback, NetworkManager.RequestCancelCheckTypes.Nothing);
	}

	/// <summary>
	/// Fetches the refund for destroying a decoration; DestroyBuilding sends the same key to
	/// "decoration__destroy".
	/// </summary>
	public static void GetDestroyBuildingRefundAmount(int id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", id);
		NetworkManager.AddRequest("decoration__getRefundAmount", jsonTable, NetworkCallbacks.GetDestroyBuildingRefundAmountCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Destroys the decoration identified by "uniqueID"; the reply goes to DestroyBuildingCallback.
	/// </summary>
	public static void DestroyBuilding(int id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", id);
		NetworkManager.AddRequest("decoration__destroy", jsonTable, NetworkCallbacks.DestroyBuildingCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Carries only the ssid, so the message has no details about the building or its position.
	/// </summary>
	public static void InformServerThatThereIsNoSpaceToPlace()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("buildmode__noSpaceToPlace", jsonTable, NetworkCallbacks.InformServerThatThereIsNoSpaceToPlaceCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Builds the list of items to buy. Items with an amount of zero or less are skipped. Example:
	/// items (ID 5, amount 3) and (ID 7, amount 0) give one entry, with itemId 5 and amount 3. If
	/// every amount is zero, an empty "items" array is still sent.
	/// </summary>
	public static void TraderBuyItems(List<ProductionManager.Item> items)
	{
		JsonArray jsonArray = new JsonArray();
		foreach (ProductionManager.Item item in items)
		{
			if (item.Amount > 0)
			{
				JsonTable jsonTable = new JsonTable();
				jsonTable.Add("itemId", item.ID);
				jsonTable.Add("amount", item.Amount);
				jsonArray.Add(jsonTable);
			}
		}
		// The item array is built before the outer table, so the request is queued only once every
		// entry is in place.
		JsonTable requestTable = new JsonTable();
		requestTable.Add("ssid", GameManager.TestuserID);
		requestTable.Add("items", jsonArray);
		NetworkManager.AddRequest("trader__buyItems", requestTable, NetworkCallbacks.TraderBuyItemsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// This method, TraderReceiveItems and TraderGetSkipPrice read TradingManager.CurrentTrading.ID
	/// at call time, so the current trading must already be the one the player acts on when any of
	/// them is called.
	/// </summary>
	public static void TraderSkipWaitingTime()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("tradingId", TradingManager.CurrentTrading.ID);
		NetworkManager.AddRequest("trader__skipWaitingTime", jsonTable, NetworkCallbacks.TraderSkipWaitingTimeCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Lists the trader's tradings; it does not depend on CurrentTrading.
	/// </summary>
	public static void TraderGetTradings()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("trader__getTradings", jsonTable, NetworkCallbacks.TraderGetTradingsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Collects the items of the current trading, identified by its ID under "tradingId".
	/// </summary>
	public static void TraderReceiveItems()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("tradingId", TradingManager.CurrentTrading.ID);
		NetworkManager.AddRequest("trader__receiveItems", jsonTable, NetworkCallbacks.TraderReceiveItemsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Asks for the price of skipping the current trading's wait; TraderSkipWaitingTime then
	/// performs the skip.
	/// </summary>
	public static void TraderGetSkipPrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("tradingId", TradingManager.CurrentTrading.ID);
		NetworkManager.AddRequest("trader__getSkipPrice", jsonTable, NetworkCallbacks.TraderGetSkipPriceCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "user__getItemConf"; the reply goes to GetConfigCallback.
	/// </summary>
	public static void GetConfig()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getItemConf", jsonTable, NetworkCallbacks.GetConfigCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "user__getSilo" to load the item inventory.
	/// </summary>
	public static void GetItems()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getSilo", jsonTable, NetworkCallbacks.GetItemsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Requests the available inventory boosters. With openSiloAfterwards true it also writes 1 to
	/// the PlayerPrefs key "openSilo" after queuing; with false, the key is left as it was.
	/// </summary>
	public static void GetAvailableSiloBoosters(bool openSiloAfterwards = false)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getAvailableInventoryBoosters", jsonTable, NetworkCallbacks.GetAvailableSiloBoostersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		if (openSiloAfterwards)
		{
			PlayerPrefs.SetInt("openSilo", 1);
		}
	}

	/// <summary>
	/// Buys one booster, identified by "boosterID".
	/// </summary>
	public static void BuySiloBooster(int boosterID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("boosterID", boosterID);
		NetworkManager.AddRequest("user__buyInventoryBooster", jsonTable, NetworkCallbacks.BuySiloBoosterCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the decoration configuration for the current session.
	/// </summary>
	public static void GetDecorationConfig()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__decorationConfig", jsonTable, NetworkCallbacks.GetDecorationConfigCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the production recipes for the current session.
	/// </summary>
	public static void GetProductionRecipes()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("production__getRecipes", jsonTable, NetworkCallbacks.GetProductionRecipesCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Plants a field either in the next batch or as its own request. The ssid is added only after
	/// the batch branch has returned, so a batched entry carries just "id" and "itemID" and gets
	/// the ssid from the batch envelope.
	/// </summary>
	public static void PlantField(int buildingID, int recipeID, bool batchedRequest)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("id", buildingID);
		jsonTable.Add("itemID", recipeID);
		if (batchedRequest)
		{
			AddBatchedRequest(jsonTable, "production__plantField");
			return;
		}
		// Reached only on the direct path, where this table itself is the top-level payload and
		// needs the session value.
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("production__plantField", jsonTable, NetworkCallbacks.PlantFieldCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid planting, always sent directly and never batched, with the ssid included.
	/// </summary>
	public static void PlantFieldForPremium(int buildingID, int recipeID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", buildingID);
		jsonTable.Add("itemID", recipeID);
		NetworkManager.AddRequest("production__plantFieldForCoins", jsonTable, NetworkCallbacks.PlantFieldForPremiumCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Always batched: the harvest of one plant is queued under "production__harvestSeeds" with no
	/// ssid and sent with the next flush.
	/// </summary>
	public static void HarvestField(int buildingID, int plantID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("id", buildingID);
		jsonTable.Add("plantID", plantID);
		AddBatchedRequest(jsonTable, "production__harvestSeeds");
	}

	/// <summary>
	/// Overload without a plant ID; it queues the same batched call with only "id".
	/// </summary>
	public static void HarvestField(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("id", buildingID);
		AddBatchedRequest(jsonTable, "production__harvestSeeds");
	}

	/// <summary>
	/// Same batch-or-direct pattern as PlantField, using "uniqueID" and "recipeID"; the ssid is
	/// added only on the direct path.
	/// </summary>
	public static void ProduceItem(int buildingID, int recipeID, bool batchedRequest)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("recipeID", recipeID);
		if (batchedRequest)
		{
			AddBatchedRequest(jsonTable, "production__produce");
			return;
		}
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("production__produce", jsonTable, NetworkCallbacks.ProduceItemCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid production. Pending batch entries are flushed first, so queued actions reach
	/// NetworkManager.AddRequest before this request.
	/// </summary>
	public static void ProduceItemForPremium(int buildingID, int recipeID)
	{
		if (RequestBatchInProgress)
		{
			SendBatchedRequests();
		}
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("recipeID", recipeID);
		NetworkManager.AddRequest("production__produceForCoins", jsonTable, NetworkCallbacks.ProduceItemForPremiumCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Queues booth production through "booth__produce" with the same "uniqueID" and "recipeID"
	/// keys as ProduceItem, plus the ssid.
	/// </summary>
	public static void ProduceBoothItem(int buildingID, int recipeID, bool batchedRequest)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("recipeID", recipeID);
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("booth__produce", jsonTable, NetworkCallbacks.ProduceBoothItemCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid booth production; the reply goes to ProduceBoothItemForPremiumCallback.
	/// </summary>
	public static void ProduceBoothItemForPremium(int buildingID, int recipeID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("recipeID", recipeID);
		NetworkManager.AddRequest("booth__produceForCoins", jsonTable, NetworkCallbacks.ProduceBoothItemForPremiumCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Always batched: collecting one production is queued under "production__collect" with
	/// "uniqueID" and "productionID".
	/// </summary>
	public static void CollectItem(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		AddBatchedRequest(jsonTable, "production__collect");
	}

	/// <summary>
	/// Overload without a production ID, queuing the same batched call with only "uniqueID".
	/// </summary>
	public static void CollectItem(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("uniqueID", buildingID);
		AddBatchedRequest(jsonTable, "production__collect");
	}

	/// <summary>
	/// Sent directly with Precise. The single-production overload uses CollectBoothItemCallback,
	/// while the building-wide overload below and InstantFinishBoothProduction use
	/// CollectBoothItemsCallback.
	/// </summary>
	public static void CollectBoothItem(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		NetworkManager.AddRequest("booth__addToInventory", jsonTable, NetworkCallbacks.CollectBoothItemCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Sends "booth__addToInventory" with only the building, with the reply going to
	/// CollectBoothItemsCallback.
	/// </summary>
	public static void CollectBoothItem(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("booth__addToInventory", jsonTable, NetworkCallbacks.CollectBoothItemsCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Same batch-or-direct pattern as ProduceItem, under "production__feed".
	/// </summary>
	public static void FeedAnimal(int buildingID, int recipeID, bool batchedRequest)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("recipeID", recipeID);
		if (batchedRequest)
		{
			AddBatchedRequest(jsonTable, "production__feed");
			return;
		}
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("production__feed", jsonTable, NetworkCallbacks.FeedAnimalCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid feeding, always sent directly.
	/// </summary>
	public static void FeedAnimalForPremium(int buildingID, int recipeID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("recipeID", recipeID);
		NetworkManager.AddRequest("production__feedForCoins", jsonTable, NetworkCallbacks.FeedAnimalForPremiumCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Both CollectAnimal overloads send "production__take" with Precise and share
	/// CollectAnimalCallback; this one also names the production.
	/// </summary>
	public static void CollectAnimal(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		NetworkManager.AddRequest("production__take", jsonTable, NetworkCallbacks.CollectAnimalCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Overload that names only the building.
	/// </summary>
	public static void CollectAnimal(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("production__take", jsonTable, NetworkCallbacks.CollectAnimalCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Harvests a bush directly, not batched, with Precise.
	/// </summary>
	public static void HarvestBush(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("production__harvestBush", jsonTable, NetworkCallbacks.HarvestBushCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Sends Precise. WorkRefillableDecoration reuses WorkDecorationCallback with a different
	/// request name.
	/// </summary>
	public static void WorkDecoration(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("decoration__work", jsonTable, NetworkCallbacks.WorkDecorationCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Sends the item and amount through "user__trashItem"; the reply goes to DonateItemCallback.
	/// </summary>
	public static void DonateItem(int itemID, int amount)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("itemID", itemID);
		jsonTable.Add("amount", amount);
		NetworkManager.AddRequest("user__trashItem", jsonTable, NetworkCallbacks.DonateItemCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// This method and AbortBoothProduction send the same keys and share AbortProductionCallback;
	/// only the request group differs.
	/// </summary>
	public static void AbortProduction(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		NetworkManager.AddRequest("production__abortProduction", jsonTable, NetworkCallbacks.AbortProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Booth version of AbortProduction, with the same keys and callback.
	/// </summary>
	public static void AbortBoothProduction(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		NetworkManager.AddRequest("booth__abortProduction", jsonTable, NetworkCallbacks.AbortProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the configuration for land extensions.
	/// </summary>
	public static void GetExtensionConfiguration()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("extension__getExtensionConf", jsonTable, NetworkCallbacks.GetExtensionConfigurationCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the current extension price for the session.
	/// </summary>
	public static void GetExtensionPrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("extension__getExtensionPrice", jsonTable, NetworkCallbacks.GetExtensionPriceCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Buys an extension; BuyExtensionForCoins sends the same key and shares BuyExtensionCallback.
	/// </summary>
	public static void BuyExtension(int extensionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("extensionID", extensionID);
		NetworkManager.AddRequest("extension__buyExtension", jsonTable, NetworkCallbacks.BuyExtensionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid extension purchase, with the same key and callback as BuyExtension.
	/// </summary>
	public static void BuyExtensionForCoins(int extensionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("extensionID", extensionID);
		NetworkManager.AddRequest("extension__buyForCoins", jsonTable, NetworkCallbacks.BuyExtensionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the inhabitants available for the circus show.
	/// </summary>
	public static void GetCircusShowOverview()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("circusshow__getAvailableInhabitants", jsonTable, NetworkCallbacks.GetCircusShowOverviewCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Passes the int array itself under "ids", not a JsonArray built from it as in
	/// DeleteMultipleMessages.
	/// </summary>
	public static void StartCircusShow(int[] characters)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("ids", characters);
		NetworkManager.AddRequest("circusshow__startCircusShow", jsonTable, NetworkCallbacks.StartCircusShowCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "circusshow__getShowRewards"; the reply is handled by CollectRoundRewardsCallback.
	/// </summary>
	public static void CircusShowCollectReward()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("circusshow__getShowRewards", jsonTable, NetworkCallbacks.CollectRoundRewardsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Asks for the price before CircusShowSkipCooldown performs the skip.
	/// </summary>
	public static void CircusShowGetSkipCooldownPrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("circusshow__getShowCooldownSkipPrice", jsonTable, NetworkCallbacks.CircusShowSkipCooldownPriceCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the show cooldown; the reply goes to CircusShowSkipCooldownCallback.
	/// </summary>
	public static void CircusShowSkipCooldown()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("circusshow__skipShowCooldown", jsonTable, NetworkCallbacks.CircusShowSkipCooldownCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the story quest overview for the current session.
	/// </summary>
	public static void GetStoryQuestOverview()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("task__storyOverview", jsonTable, NetworkCallbacks.GetStoryQuestOverviewCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Claims the reward of one story quest, identified under "id".
	/// </summary>
	public static void GetStoryQuestReward(int storyQuestID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", storyQuestID);
		NetworkManager.AddRequest("task__storyClaimReward", jsonTable, NetworkCallbacks.GetStoryQuestRewardCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the current customers for the session.
	/// </summary>
	public static void GetCustomers()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__getQuests", jsonTable, NetworkCallbacks.GetCustomersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The customer is sent under "questID"; DismissCustomer and SkipCustomerCooldown use the same
	/// key.
	/// </summary>
	public static void ServeCustomer(int customerID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("questID", customerID);
		NetworkManager.AddRequest("customers__serveCustomer", jsonTable, NetworkCallbacks.ServeCustomerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "customers__skipCustomer" to dismiss the customer identified by "questID".
	/// </summary>
	public static void DismissCustomer(int customerID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("questID", customerID);
		NetworkManager.AddRequest("customers__skipCustomer", jsonTable, NetworkCallbacks.DismissCustomerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the cooldown for the customer identified by "questID".
	/// </summary>
	public static void SkipCustomerCooldown(int customerID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("questID", customerID);
		NetworkManager.AddRequest("customers__skipCustomerCooldown", jsonTable, NetworkCallbacks.SkipCustomerCooldownCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Buys an extra customer slot for the session.
	/// </summary>
	public static void BuyCustomerSlot()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__buySlot", jsonTable, NetworkCallbacks.BuyCustomerSlotCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the trucks for the current session.
	/// </summary>
	public static void GetTrucks()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__getTrucks", jsonTable, NetworkCallbacks.GetTrucksCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches truck rental prices before RentTruck.
	/// </summary>
	public static void GetTruckRentPrices()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__getTruckPrices", jsonTable, NetworkCallbacks.GetTruckRentPricesCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Rents the truck identified by "id".
	/// </summary>
	public static void RentTruck(int id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", id);
		NetworkManager.AddRequest("customers__rentTruck", jsonTable, NetworkCallbacks.RentTruckCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the truck money for the current session.
	/// </summary>
	public static void GetTruckMoney()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__getTruckMoney", jsonTable, NetworkCallbacks.GetTruckMoneyCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "customers__bringBackTruck" with the truck under "truckID".
	/// </summary>
	public static void SkipTruckTravelTime(int truckID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("truckID", truckID);
		NetworkManager.AddRequest("customers__bringBackTruck", jsonTable, NetworkCallbacks.SkipTruckTravelTimeCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the wholesale customer through "customers__getSpecialCustomer"; the related methods
	/// also use the "SpecialCustomer" names.
	/// </summary>
	public static void GetWholesaleCustomer()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__getSpecialCustomer", jsonTable, NetworkCallbacks.GetWholesaleCustomerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The experience amount chosen by the caller is sent as "expAmount".
	/// </summary>
	public static void ServeWholesaleCustomer(int experienceAmount)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("expAmount", experienceAmount);
		NetworkManager.AddRequest("customers__serveSpecialCustomer", jsonTable, NetworkCallbacks.ServeWholesaleCustomerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Dismisses the wholesale customer through "customers__skipSpecialCustomer".
	/// </summary>
	public static void DismissWholesaleCustomer()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__skipSpecialCustomer", jsonTable, NetworkCallbacks.DismissWholesaleCustomerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Asks for the cooldown skip price before SkipWholesaleCustomerCooldown.
	/// </summary>
	public static void GetSkipWholesaleCustomerCooldownPrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__skipSpecialCustomerCooldownPrice", jsonTable, NetworkCallbacks.GetSkipWholesaleCustomerCooldownPriceCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the wholesale customer cooldown for the session.
	/// </summary>
	public static void SkipWholesaleCustomerCooldown()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__skipSpecialCustomerCooldown", jsonTable, NetworkCallbacks.SkipWholesaleCustomerCooldownCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Both tutorial methods route their replies to GetTutorialStepCallback. This one only asks for
	/// an increment and passes Similar.
	/// </summary>
	public static void IncrementTutorialStep()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__incTutorial", jsonTable, NetworkCallbacks.GetTutorialStepCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sets an explicit step and passes Precise.
	/// </summary>
	public static void SetTutorialStep(int step)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("step", step);
		NetworkManager.AddRequest("user__setTutorial", jsonTable, NetworkCallbacks.GetTutorialStepCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	public static void GetCashDeskStatus(bool showLevelUpgradeEffect = true)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
	}

	public static void GetCashDeskStatusWithPopup()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
	}

	public static void CollectCashDesk()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
	}

	public static void UpgradeCashDesk(bool keepOverflow)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
	}

	public static void UpgradeCashDeskWithOverflow()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
	}

	public static void UpgradeCashDeskForCoins()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
	}

	/// <summary>
	/// The guard is equivalent to a non-null, non-empty check; without a session value no request
	/// is queued. The other calendar methods and the visitor lookups below use the same guard.
	/// </summary>
	public static void GetCurrentCalendars()
	{
		if (!(GameManager.TestuserID == null) && GameManager.TestuserID.Length > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			NetworkManager.AddRequest("event__getCurrentCalendars", jsonTable, NetworkCallbacks.GetCurrentCalendarsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// Fetches the overview of one calendar, identified by "calendarID".
	/// </summary>
	public static void GetCalendarOverview(int calendarID)
	{
		if (!(GameManager.TestuserID == null) && GameManager.TestuserID.Length > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			jsonTable.Add("calendarID", calendarID);
			NetworkManager.AddRequest("event__getCalendarOverview", jsonTable, NetworkCallbacks.GetCalendarOverviewCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// The door is sent under "number", as in BuyOldCalendarGift.
	/// </summary>
	public static void GetOldCalendarContent(int calendarID, int doorID)
	{
		if (!(GameManager.TestuserID == null) && GameManager.TestuserID.Length > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			jsonTable.Add("calendarID", calendarID);
			jsonTable.Add("number", doorID);
			NetworkManager.AddRequest("event__getOldCalendarContent", jsonTable, NetworkCallbacks.GetOldCalendarContentCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// Adds "noBox" with the constant 1 beside the calendar ID; BuyOldCalendarGift sends the same
	/// constant.
	/// </summary>
	public static void GetTodaysCalendarGift(int calendarID)
	{
		if (!(GameManager.TestuserID == null) && GameManager.TestuserID.Length > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			jsonTable.Add("calendarID", calendarID);
			jsonTable.Add("noBox", 1);
			NetworkManager.AddRequest("event__getTodaysCalendarGift", jsonTable, NetworkCallbacks.GetTodaysCalendarGiftCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// Guarded like the other calendar calls; it sends calendar, door and "noBox".
	/// </summary>
	public static void BuyOldCalendarGift(int calendarID, int doorID)
	{
		if (!(GameManager.TestuserID == null) && GameManager.TestuserID.Length > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			jsonTable.Add("calendarID", calendarID);
			jsonTable.Add("number", doorID);
			jsonTable.Add("noBox", 1);
			NetworkManager.AddRequest("event__buyOldCalendarGift", jsonTable, NetworkCallbacks.BuyOldCalendarGiftCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// Guarded like the calendar calls.
	/// </summary>
	public static void GetCircusCustomers()
	{
		if (!(GameManager.TestuserID == null) && GameManager.TestuserID.Length > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			NetworkManager.AddRequest("customers__getCircusCustomers", jsonTable, NetworkCallbacks.GetCircusCustomersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// Sends the character under "customerID". The premium variant sends the same payload to a
	/// coin-paid request name.
	/// </summary>
	public static void ServeCircusCustomers(int characterID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("customerID", characterID);
		NetworkManager.AddRequest("customers__serveCircusCustomer", jsonTable, NetworkCallbacks.ServeCircusCustomersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid version of ServeCircusCustomers, with the same key.
	/// </summary>
	public static void ServeCircusCustomersWithPremium(int characterID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("customerID", characterID);
		NetworkManager.AddRequest("customers__serveCircusCustomerWithCoins", jsonTable, NetworkCallbacks.ServeCircusCustomersWithPremiumCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Guarded like the calendar calls.
	/// </summary>
	public static void GetConfettiCustomers()
	{
		if (!(GameManager.TestuserID == null) && GameManager.TestuserID.Length > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			NetworkManager.AddRequest("customers__getConfettiVisitors", jsonTable, NetworkCallbacks.GetConfettiCustomersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// The visitor is sent under "id".
	/// </summary>
	public static void ClickConfettiVisitor(int visitorID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", visitorID);
		NetworkManager.AddRequest("customers__clickConfettiVisitor", jsonTable, NetworkCallbacks.ClickConfettiVisitorCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Carries only the ssid and sends "egg__moneyClick".
	/// </summary>
	public static void ClickEasterEgg()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("egg__moneyClick", jsonTable, NetworkCallbacks.ClickEasterEggCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the current tasks for the session.
	/// </summary>
	public static void GetCurrentTask()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("task__getCurrentTasks", jsonTable, NetworkCallbacks.GetCurrentTaskCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Finishes the task identified by "taskID".
	/// </summary>
	public static void FinishTask(int taskID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("taskID", taskID);
		NetworkManager.AddRequest("task__finishTask", jsonTable, NetworkCallbacks.FinishTaskCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Asks for the timer skip cost before SkipTaskTimer; both send "taskID".
	/// </summary>
	public static void GetTaskTimerCost(int taskID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("taskID", taskID);
		NetworkManager.AddRequest("task__getTaskTimerCost", jsonTable, NetworkCallbacks.GetTaskTimerCostCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the task timer; the reply goes to SkipTaskTimerCallback.
	/// </summary>
	public static void SkipTaskTimer(int taskID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("taskID", taskID);
		NetworkManager.AddRequest("task__skipTaskTimer", jsonTable, NetworkCallbacks.SkipTaskTimerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "task__skipTask"; the reply goes to CancelTaskCallback.
	/// </summary>
	public static void CancelTaskRequest(int taskID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("taskID", taskID);
		NetworkManager.AddRequest("task__skipTask", jsonTable, NetworkCallbacks.CancelTaskCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Obstacle prices come from "user__obstacleConfig", not from the "obstacles__" group used
	/// below.
	/// </summary>
	public static void GetObstaclePrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__obstacleConfig", jsonTable, NetworkCallbacks.GetObstaclePriceCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// This method and DestroyObstacleForCoins share DestroyObstacleCallback and differ only in the
	/// request name.
	/// </summary>
	public static void DestroyObstacle(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__destroyObstacle", jsonTable, NetworkCallbacks.DestroyObstacleCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid obstacle removal, with the same key and callback.
	/// </summary>
	public static void DestroyObstacleForCoins(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__destroyObstacleForCoins", jsonTable, NetworkCallbacks.DestroyObstacleCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Finishes the obstacle identified by "uniqueID".
	/// </summary>
	public static void FinishObstacle(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__finishObstacle", jsonTable, NetworkCallbacks.FinishObstacleCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Both renovation starts share StartRuinRenovationCallback; the coin version only changes the
	/// request name.
	/// </summary>
	public static void StartRuinRenovation(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__renovate", jsonTable, NetworkCallbacks.StartRuinRenovationCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Coin-paid renovation start, with the same key and callback.
	/// </summary>
	public static void StartRuinRenovationForCoins(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__renovateForCoins", jsonTable, NetworkCallbacks.StartRuinRenovationCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Finishes the renovation; InstantFinishRuin reuses this callback.
	/// </summary>
	public static void FinishRuinRenovation(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__finishRenovation", jsonTable, NetworkCallbacks.FinishRuinRenovationCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the combined relation list for the session.
	/// </summary>
	public static void GetRelationList()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("relations__getCombinedList", jsonTable, NetworkCallbacks.GetRelationListCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches random player suggestions for the search.
	/// </summary>
	public static void GetRandomSearchSuggestion()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("relations__getRandomSuggestions", jsonTable, NetworkCallbacks.GetRandomSearchSuggestionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The search text is sent under the key "string".
	/// </summary>
	public static void SearchPlayers(string playerName)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("string", playerName);
		NetworkManager.AddRequest("relations__searchPlayer", jsonTable, NetworkCallbacks.SearchPlayersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Both overloads send "relations__requestFriend" and put the player under "userID", as a
	/// number here and as a name in the string overload.
	/// </summary>
	public static void RequestFriend(int playerID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerID);
		NetworkManager.AddRequest("relations__requestFriend", jsonTable, NetworkCallbacks.RequestFriendCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Name-based overload: the name string is sent in the same "userID" key.
	/// </summary>
	public static void RequestFriend(string playerName)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerName);
		NetworkManager.AddRequest("relations__requestFriend", jsonTable, NetworkCallbacks.RequestFriendCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Accepts the request from the player identified by "userID".
	/// </summary>
	public static void AcceptFriendRequest(int playerID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerID);
		NetworkManager.AddRequest("relations__acceptRequest", jsonTable, NetworkCallbacks.AcceptFriendRequestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Declines the request from the player identified by "userID".
	/// </summary>
	public static void DeclineFriendRequest(int playerID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerID);
		NetworkManager.AddRequest("relations__declineRequest", jsonTable, NetworkCallbacks.DeclineFriendRequestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Each block flag adds its key with value 1 only when true; a false flag leaves the key out
	/// instead of sending 0. Example: (42, true, false) sends userID 42 and "requests" 1, with no
	/// "messages" key. BlockPlayer, UnblockPlayer and CancelFriendRequest build their flags the
	/// same way.
	/// </summary>
	public static void CancelFriendship(int playerID, bool blockRequests, bool blockMessages)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerID);
		if (blockRequests)
		{
			jsonTable.Add("requests", 1);
		}
		if (blockMessages)
		{
			jsonTable.Add("messages", 1);
		}
		NetworkManager.AddRequest("relations__cancelFriendship", jsonTable, NetworkCallbacks.CancelFriendshipCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Takes the player by name but sends it under "userID", like the string overload of
	/// RequestFriend.
	/// </summary>
	public static void BlockPlayer(string playerName, bool blockRequests, bool blockMessages)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerName);
		if (blockRequests)
		{
			jsonTable.Add("requests", 1);
		}
		if (blockMessages)
		{
			jsonTable.Add("messages", 1);
		}
		NetworkManager.AddRequest("relations__blockPlayer", jsonTable, NetworkCallbacks.BlockPlayerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Uses the same flag keys as the block call, added only for true flags.
	/// </summary>
	public static void UnblockPlayer(int playerID, bool blockRequests, bool blockMessages)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerID);
		if (blockRequests)
		{
			jsonTable.Add("requests", 1);
		}
		if (blockMessages)
		{
			jsonTable.Add("messages", 1);
		}
		NetworkManager.AddRequest("relations__unblockPlayer", jsonTable, NetworkCallbacks.UnblockPlayerCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Withdraws a sent friend request, with the same optional flag keys.
	/// </summary>
	public static void CancelFriendRequest(int playerID, bool blockRequests, bool blockMessages)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerID);
		if (blockRequests)
		{
			jsonTable.Add("requests", 1);
		}
		if (blockMessages)
		{
			jsonTable.Add("messages", 1);
		}
		NetworkManager.AddRequest("relations__cancelRequest", jsonTable, NetworkCallbacks.CancelFriendRequestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Buys an extra friend slot for the session.
	/// </summary>
	public static void AddFriendSlot()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("relations__buySlot", jsonTable, NetworkCallbacks.AddFriendSlotCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Visits a friend's farm. A player ID of 0 also updates a per-player tutorial value in
	/// PlayerPrefs before the request is queued.
	/// </summary>
	public static void VisitFriend(int playerID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("userID", playerID);
		// The Player lookup runs only when playerID is 0, because the && stops early, so only that
		// case needs GameManager.Player to be set. A stored value below 3, or no value, which
		// reads as the default 1, is set to 2 and saved at once. Example: 1 becomes 2, 2 stays 2,
		// and 3 or higher is left unchanged.
		if (playerID == 0 && PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 1) < 3)
		{
			PlayerPrefs.SetInt("FriendTutorial_" + GameManager.Player.ID, 2);
			PlayerPrefs.Save();
		}
		NetworkManager.AddRequest("relations__visitFriend", jsonTable, NetworkCallbacks.VisitFriendCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends a pin click with only the ssid; InstantFinishAllVisits clicks all pins through another
	/// request.
	/// </summary>
	public static void ClickVisitedFriendPin()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("relations__clickPin", jsonTable, NetworkCallbacks.ClickVisitedFriendPinCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the friend reward data for the session.
	/// </summary>
	public static void GetFriendRewardData()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("relations__getRewardData", jsonTable, NetworkCallbacks.GetFriendRewardDataCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Adds "coins" 1 only when withDiamonds is true. TurnEventFriendRewardCard instead always
	/// sends the boolean.
	/// </summary>
	public static void TurnFriendRewardCard(bool withDiamonds)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		if (withDiamonds)
		{
			jsonTable.Add("coins", 1);
		}
		NetworkManager.AddRequest("relations__open", jsonTable, NetworkCallbacks.TurnFriendRewardCardCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Claims the friend rewards for the session.
	/// </summary>
	public static void AcceptFriendRewards()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("relations__claim", jsonTable, NetworkCallbacks.AcceptFriendRewardsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends nothing unless there is a session value and the player ID is positive, so 0 or a
	/// negative ID queues no request.
	/// </summary>
	public static void GetFriendVisitLog(int playerID)
	{
		if (GameManager.TestuserID != null && !(GameManager.TestuserID == string.Empty) && playerID > 0)
		{
			JsonTable jsonTable = new JsonTable();
			jsonTable.Add("ssid", GameManager.TestuserID);
			jsonTable.Add("userID", playerID);
			NetworkManager.AddRequest("relations__getVisitLog", jsonTable, NetworkCallbacks.GetFriendVisitLogCallback, NetworkManager.RequestCancelCheckTypes.Similar);
		}
	}

	/// <summary>
	/// The receiver is named by player name; subject and body are sent as given.
	/// </summary>
	public static void SendMessage(string playerName, string subject, string body)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("receiver", playerName);
		jsonTable.Add("subject", subject);
		jsonTable.Add("body", body);
		NetworkManager.AddRequest("messages__sendMessage", jsonTable, NetworkCallbacks.SendMessageCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Loads one message, identified by "id".
	/// </summary>
	public static void LoadMessage(int messageID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", messageID);
		NetworkManager.AddRequest("messages__loadMessage", jsonTable, NetworkCallbacks.LoadMessageCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "messages__loadDoubleBox"; the reply goes to LoadAllMessagesCallback.
	/// </summary>
	public static void LoadAllMessages()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("messages__loadDoubleBox", jsonTable, NetworkCallbacks.LoadAllMessagesCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Converts the caller's one-based page to the zero-based value sent: page 1 is sent as 0.
	/// LoadOutbox does the same, while GetHighscore sends its page unchanged.
	/// </summary>
	public static void LoadInbox(int pageNr)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("page", pageNr - 1);
		NetworkManager.AddRequest("messages__loadInbox", jsonTable, NetworkCallbacks.LoadInboxCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Same page conversion as LoadInbox, for sent messages.
	/// </summary>
	public static void LoadOutbox(int pageNr)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("page", pageNr - 1);
		NetworkManager.AddRequest("messages__loadOutbox", jsonTable, NetworkCallbacks.LoadOutboxCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Copies the IDs into a JsonArray in list order; an empty list still sends an empty "ids"
	/// array.
	/// </summary>
	public static void DeleteMultipleMessages(List<int> messageIDs)
	{
		JsonArray jsonArray = new JsonArray();
		messageIDs.ForEach(delegate(int obj)
		{
			jsonArray.Add(obj);
		});
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("ids", jsonArray);
		NetworkManager.AddRequest("messages__deleteMultiple", jsonTable, NetworkCallbacks.DeleteMultipleMessagesCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the special offers for the session.
	/// </summary>
	public static void GetSpecialOffers()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("shop__getSpecialOffer", jsonTable, NetworkCallbacks.GetSpecialOffersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the payment offers for the session.
	/// </summary>
	public static void GetPaymentOffers()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("shop__getPaymentOffers", jsonTable, NetworkCallbacks.GetPaymentOffersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// isLogin defaults to false and is always sent as a boolean.
	/// </summary>
	public static void GetNewPaymentOffers(bool isLogin = false)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("isLogin", isLogin);
		NetworkManager.AddRequest("shop__getNewPaymentOffers", jsonTable, NetworkCallbacks.GetNewPaymentOffersCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the current structure pack; BuyCurrentStructurePack buys it.
	/// </summary>
	public static void GetCurrentStructurePack()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("shop__getCurrentStructurePack", jsonTable, NetworkCallbacks.GetCurrentStructurePackCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Buys the current structure pack for the session.
	/// </summary>
	public static void BuyCurrentStructurePack()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("shop__buyCurrentStructurePack", jsonTable, NetworkCallbacks.BuyCurrentStructurePackCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Buys the special offer identified by "id".
	/// </summary>
	public static void BuySpecialOffer(int id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", id);
		NetworkManager.AddRequest("shop__buySpecialOffer", jsonTable, NetworkCallbacks.BuySpecialOfferCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "user__checkGifts"; the reply goes to GetGiftsCallback.
	/// </summary>
	public static void GetGifts()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__checkGifts", jsonTable, NetworkCallbacks.GetGiftsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Opens the gift identified by "id".
	/// </summary>
	public static void OpenGift(int giftID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", giftID);
		NetworkManager.AddRequest("user__openGift", jsonTable, NetworkCallbacks.OpenGiftCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "user__afterPayment" with only the ssid.
	/// </summary>
	public static void HandlePayment()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__afterPayment", jsonTable, NetworkCallbacks.HandlePaymentCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the exchange rate before either conversion request.
	/// </summary>
	public static void GetPremiumExchangeRate()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getExchangeRate", jsonTable, NetworkCallbacks.GetPremiumExchangeRateCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends the premium amount under "amount" to "user__exchangeCoins".
	/// </summary>
	public static void ConvertPremiumToMoney(int premium)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("amount", premium);
		NetworkManager.AddRequest("user__exchangeCoins", jsonTable, NetworkCallbacks.ConvertPremiumToMoneyCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Exchanges a whole package identified by "packageID".
	/// </summary>
	public static void ConvertPremiumPackageToMoney(int packageID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("packageID", packageID);
		NetworkManager.AddRequest("user__exchangeCoinsPackage", jsonTable, NetworkCallbacks.ConvertPremiumPackageToMoneyCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The production is sent under "productID", the same key InstantFinishProduction uses, whereas
	/// the booth and animal requests use "productionID".
	/// </summary>
	public static void GetInstantFinishCostForProduction(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productID", productionID);
		NetworkManager.AddRequest("production__getInstantCost", jsonTable, NetworkCallbacks.GetInstantFinishCostForProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Finishes one production at once; the reply goes to InstantFinishProductionCallback.
	/// </summary>
	public static void InstantFinishProduction(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productID", productionID);
		NetworkManager.AddRequest("production__instantProduction", jsonTable, NetworkCallbacks.InstantFinishProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The booth version sends "productionID", passes Precise and routes the reply to
	/// CollectBoothItemsCallback, the same handler as collecting a booth.
	/// </summary>
	public static void InstantFinishBoothProduction(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		NetworkManager.AddRequest("booth__instantFinish", jsonTable, NetworkCallbacks.CollectBoothItemsCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Shares InstantFinishProductionCallback and the "productID" key with the single-production
	/// version.
	/// </summary>
	public static void InstantFinishAllProductions(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productID", productionID);
		NetworkManager.AddRequest("production__instantProductionAll", jsonTable, NetworkCallbacks.InstantFinishProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "booth__completeInstantFinish"; the reply goes to
	/// InstantFinishBoothProductionCallback.
	/// </summary>
	public static void InstantFinishAllBoothProductions(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productID", productionID);
		NetworkManager.AddRequest("booth__completeInstantFinish", jsonTable, NetworkCallbacks.InstantFinishBoothProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// For fields the production is sent under "id"; the two finish requests below use the same
	/// key.
	/// </summary>
	public static void GetInstantFinishCostForField(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("id", productionID);
		NetworkManager.AddRequest("production__growthPrice", jsonTable, NetworkCallbacks.GetInstantFinishCostForFieldCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "production__giantGrowth"; the reply goes to InstantFinishFieldCallback.
	/// </summary>
	public static void InstantFinishField(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("id", productionID);
		NetworkManager.AddRequest("production__giantGrowth", jsonTable, NetworkCallbacks.InstantFinishFieldCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// All-fields version; it shares InstantFinishFieldCallback with InstantFinishField.
	/// </summary>
	public static void InstantFinishAllFields(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("id", productionID);
		NetworkManager.AddRequest("production__giantGrowthAll", jsonTable, NetworkCallbacks.InstantFinishFieldCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Animal productions use "productionID", for both the cost request and
	/// InstantFinishAnimalProduction.
	/// </summary>
	public static void GetInstantFinishCostForAnimalProduction(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		NetworkManager.AddRequest("production__getMakefatCost", jsonTable, NetworkCallbacks.GetInstantFinishCostForAnimalProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "production__makeFat"; the reply goes to InstantFinishAnimalProductionCallback.
	/// </summary>
	public static void InstantFinishAnimalProduction(int buildingID, int productionID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		jsonTable.Add("productionID", productionID);
		NetworkManager.AddRequest("production__makeFat", jsonTable, NetworkCallbacks.InstantFinishAnimalProductionCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Obstacle instant finish is expressed as a cooldown price and skip.
	/// </summary>
	public static void GetInstantFinishCostForObstacle(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__getCooldownPrice", jsonTable, NetworkCallbacks.GetInstantFinishCostForObstacleCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the obstacle cooldown for the building identified by "uniqueID".
	/// </summary>
	public static void InstantFinishObstacle(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__skipCooldown", jsonTable, NetworkCallbacks.InstantFinishObstacleCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the price for skipping a renovation.
	/// </summary>
	public static void GetInstantFinishCostForRuin(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__renovationSkipPrice", jsonTable, NetworkCallbacks.GetInstantFinishCostForRuinCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Reuses FinishRuinRenovationCallback, so its reply is handled like a regular renovation
	/// finish.
	/// </summary>
	public static void InstantFinishRuin(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("obstacles__renovationSkip", jsonTable, NetworkCallbacks.FinishRuinRenovationCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the price for skipping a tree cooldown.
	/// </summary>
	public static void GetInstantFinishCostForTree(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("production__getSkipTreePrice", jsonTable, NetworkCallbacks.GetInstantFinishCostForTreeCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the tree cooldown for the building identified by "uniqueID".
	/// </summary>
	public static void InstantFinishTree(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("production__skipTreeCooldown", jsonTable, NetworkCallbacks.InstantFinishTreeCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "relations__clickAllPins" with only the ssid.
	/// </summary>
	public static void InstantFinishAllVisits()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("relations__clickAllPins", jsonTable, NetworkCallbacks.InstantFinishAllVisitsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the pet status for the session.
	/// </summary>
	public static void GetPetStatus()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("wildlife__petStatus", jsonTable, NetworkCallbacks.GetPetStatusCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Cat and dog wake-ups send the pet under "id" to separate request names, each with its own
	/// callback.
	/// </summary>
	public static void WakeUpPetCat(int id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", id);
		NetworkManager.AddRequest("wildlife__wakeUpKitten", jsonTable, NetworkCallbacks.WakeUpPetCatCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Dog wake-up, identified by "id".
	/// </summary>
	public static void WakeUpPetDog(int id)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", id);
		NetworkManager.AddRequest("wildlife__wakeUpDog", jsonTable, NetworkCallbacks.WakeUpPetDogCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The pet type is sent as a string under "type" beside the numeric "petID".
	/// </summary>
	public static void RenamePet(string petType, int petID, string newName)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("type", petType);
		jsonTable.Add("petID", petID);
		jsonTable.Add("name", newName);
		NetworkManager.AddRequest("wildlife__renamePet", jsonTable, NetworkCallbacks.RenamePetCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the wildlife quest for the session.
	/// </summary>
	public static void GetWildlifeQuest()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("wildlife__getQuest", jsonTable, NetworkCallbacks.GetWildlifeQuestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The cat and dog quest starts share StartPetWildlifeQuestCallback.
	/// </summary>
	public static void StartCatWildlifeQuest()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("wildlife__startCatQuest", jsonTable, NetworkCallbacks.StartPetWildlifeQuestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Starts the dog quest, with the same callback as the cat quest.
	/// </summary>
	public static void StartDogWildlifeQuest()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("wildlife__startDogQuest", jsonTable, NetworkCallbacks.StartPetWildlifeQuestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// "choice" is "keep" when keep is true and "reward" otherwise; the name is added only when
	/// keeping, so a keep without a name sends the empty default.
	/// </summary>
	public static void FinishCatWildlifeQuest(bool keep, string name = "")
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("choice", keep ? "keep" : "reward");
		if (keep)
		{
			jsonTable.Add("name", name);
		}
		NetworkManager.AddRequest("wildlife__finishCatQuest", jsonTable, NetworkCallbacks.FinishCatWildlifeQuestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Dog version of the quest finish, with the same choice and name rules.
	/// </summary>
	public static void FinishDogWildlifeQuest(bool keep, string name = "")
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("choice", keep ? "keep" : "reward");
		if (keep)
		{
			jsonTable.Add("name", name);
		}
		NetworkManager.AddRequest("wildlife__finishDogQuest", jsonTable, NetworkCallbacks.FinishDogWildlifeQuestCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Pages through a highscore type; the page number is sent unchanged, unlike the message pages.
	/// </summary>
	public static void GetHighscore(string type, int pageNumber)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("type", type);
		jsonTable.Add("page", pageNumber);
		NetworkManager.AddRequest("highscore__getHighscore", jsonTable, NetworkCallbacks.GetHighscoreCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Overload that sends "highscore__findPlayer" with a name, sharing GetHighscoreCallback with
	/// the paged overload.
	/// </summary>
	public static void GetHighscore(string type, string playerName)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("type", type);
		jsonTable.Add("name", playerName);
		NetworkManager.AddRequest("highscore__findPlayer", jsonTable, NetworkCallbacks.GetHighscoreCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the achievements for the session.
	/// </summary>
	public static void GetAchievements()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getAchievements", jsonTable, NetworkCallbacks.GetAchievementsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// The boolean is sent as 1 for true and 0 for false under "status"; BlockMessages does the
	/// same.
	/// </summary>
	public static void BlockFriendList(bool block)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("status", block ? 1 : 0);
		NetworkManager.AddRequest("relations__friendlistBlock", jsonTable, NetworkCallbacks.BlockFriendListCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Same status encoding as BlockFriendList, sent to "relations__messageBlock".
	/// </summary>
	public static void BlockMessages(bool block)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("status", block ? 1 : 0);
		NetworkManager.AddRequest("relations__messageBlock", jsonTable, NetworkCallbacks.BlockMessagesCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends only the news ID, with no ssid, so it does not read GameManager.TestuserID. Precise is
	/// passed as the cancel-check type.
	/// </summary>
	public static void GetNews(int newsID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("id", newsID);
		NetworkManager.AddRequest("user__getNews", jsonTable, NetworkCallbacks.GetNewsCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Fetches the support link for the session.
	/// </summary>
	public static void GetSupportlink()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getSupportLink", jsonTable, NetworkCallbacks.GetSupportlinkCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "shop__getFirstPaymentBonus"; the reply goes to NetworkCallbacks.OnGetFirstPayment.
	/// </summary>
	public static void GetFirstPaymentItem()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("shop__getFirstPaymentBonus", jsonTable, NetworkCallbacks.OnGetFirstPayment, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Looks up the first storage building whose IsSilo is true and sends its ID. The ID is read
	/// straight off the lookup result, so the lookup must find a building.
	/// </summary>
	public static void GetSiloUpgradeTwiceCosts()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", BuildingManager.Buildings.Find((Building b) => b is BuildingStorage && (b as BuildingStorage).IsSilo).Data.ID.Value);
		NetworkManager.AddRequest("buildmode__getDoubleUpgradePrice", jsonTable, NetworkCallbacks.OnGetSiloUpgradeTwiceCosts, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Same request as the silo version, for the first storage building that is not a silo, with
	/// its own callback.
	/// </summary>
	public static void GetToolChestUpgradeTwiceCosts()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", BuildingManager.Buildings.Find((Building b) => b is BuildingStorage && !(b as BuildingStorage).IsSilo).Data.ID.Value);
		NetworkManager.AddRequest("buildmode__getDoubleUpgradePrice", jsonTable, NetworkCallbacks.OnGetToolChestUpgradeTwiceCosts, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "customers__extendSpecialCustomer", the wholesale group's request name.
	/// </summary>
	public static void ExtendWholesaleTime()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("customers__extendSpecialCustomer", jsonTable, NetworkCallbacks.OnExtendWholesaleTime, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Selects the storage by matching IsSilo against the argument: true picks the silo, false the
	/// other storage. The lookup must succeed for the ID to be read.
	/// </summary>
	public static void UpgradeStorageDoublePremium(bool isSilo)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("id", BuildingManager.Buildings.Find((Building b) => b is BuildingStorage && (b as BuildingStorage).IsSilo == isSilo).Data.ID.Value);
		NetworkManager.AddRequest("buildmode__doubleUpgrade", jsonTable, NetworkCallbacks.OnUpgradeStorageDouble, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the payment configuration for the session.
	/// </summary>
	public static void GetPaymentConfig()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("user__getPaymentConfig", jsonTable, NetworkCallbacks.OnGetPaymentConfig, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends Precise and shares WorkDecorationCallback with WorkDecoration.
	/// </summary>
	public static void WorkRefillableDecoration(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("decoration__workRefillable", jsonTable, NetworkCallbacks.WorkDecorationCallback, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Refills the decoration identified by "uniqueID".
	/// </summary>
	public static void RefillDecoration(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("decoration__refill", jsonTable, NetworkCallbacks.RefillDecorationCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Finishes construction of the building identified by "uniqueID".
	/// </summary>
	public static void FinishConstruction(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("buildmode__finishConstruction", jsonTable, NetworkCallbacks.OnFinishConstruction, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Asks for the coin price before InstantFinishConstruction.
	/// </summary>
	public static void GetInstantFinishConstructionCoinAmount(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("buildmode__getConstructionFinishPrice", jsonTable, NetworkCallbacks.OnGetInstantFinishConstCoinAmount, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends "buildmode__finishConstructionForCoins"; the reply goes to
	/// OnInstantFinishConstruction.
	/// </summary>
	public static void InstantFinishConstruction(int buildingID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("uniqueID", buildingID);
		NetworkManager.AddRequest("buildmode__finishConstructionForCoins", jsonTable, NetworkCallbacks.OnInstantFinishConstruction, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the dolphin show status for the session.
	/// </summary>
	public static void GetDolphinShow()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__getDolphinShowStatus", jsonTable, NetworkCallbacks.OnGetDolphinShow, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Adds "premium" only when withPremium is true, so the plain renovation sends just the ssid.
	/// </summary>
	public static void BuyDolphinShowRenovation(bool withPremium = false)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		if (withPremium)
		{
			jsonTable.Add("premium", withPremium);
		}
		NetworkManager.AddRequest("dolphin__renovateDolphinTank", jsonTable, NetworkCallbacks.OnBuyDolphinShowRenovation, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the renovation cost for the dolphin tank.
	/// </summary>
	public static void GetDolphinShowRenovationCosts()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__getRenovationCost", jsonTable, NetworkCallbacks.OnGetDolphinShowRenovationCost, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the price for skipping the renovation time.
	/// </summary>
	public static void GetSkipRenovationPrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__skipRenovationTimePrice", jsonTable, NetworkCallbacks.OnGetSkipRenovationPrice, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the renovation time; the reply goes to OnSkipDolphinRenovationTime.
	/// </summary>
	public static void SkipDolphinRenovationTime()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__skipRenovationTime", jsonTable, NetworkCallbacks.OnSkipDolphinRenovationTime, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Finishes the dolphin renovation for the session.
	/// </summary>
	public static void FinishDolphinRenovation()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__finishRenovation", jsonTable, NetworkCallbacks.OnFinishedDolphinShowRenovation, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Sends one delivery request per item with a positive amount. Example: amounts 4, 0 and 2 give
	/// two requests.
	/// </summary>
	public static void DeliverItems(params ProductionManager.Item[] items)
	{
		foreach (ProductionManager.Item item in items)
		{
			if (item.Amount > 0)
			{
				DeliverItem(item);
			}
		}
	}

	/// <summary>
	/// Sends the amount as given without filtering, with Precise; callers that skip empty items
	/// should go through DeliverItems.
	/// </summary>
	public static void DeliverItem(ProductionManager.Item item)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("itemID", item.ID);
		jsonTable.Add("amount", item.Amount);
		NetworkManager.AddRequest("dolphin__deliverItems", jsonTable, NetworkCallbacks.OnDeliver, NetworkManager.RequestCancelCheckTypes.Precise);
	}

	/// <summary>
	/// Passes Nothing as the cancel-check type, as IncreaseCollectEvent does.
	/// </summary>
	public static void CollectDolphinShowReward()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__startShowReceiveRewards", jsonTable, NetworkCallbacks.OnCollectDolphinShowReward, NetworkManager.RequestCancelCheckTypes.Nothing);
	}

	/// <summary>
	/// Fetches the price for extending the show time.
	/// </summary>
	public static void GetDolphinShowExtendTimePrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__addShowTimePrice", jsonTable, NetworkCallbacks.OnGetDolphinShowExtendTimePrice, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Extends the show time; the reply goes to OnGetExtendDolphinShowTime.
	/// </summary>
	public static void ExtendDolphinShowTime()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__addShowTime", jsonTable, NetworkCallbacks.OnGetExtendDolphinShowTime, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the coin price for filling a show item completely.
	/// </summary>
	public static void GetCompleteFillShowItemPrice(int itemId)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("itemID", itemId);
		NetworkManager.AddRequest("dolphin__deliverItemsForCoinsPrice", jsonTable, NetworkCallbacks.OnGetCompleteFillShowItemPrice, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Shares OnDeliver with DeliverItem but passes Similar instead of Precise.
	/// </summary>
	public static void DeliverShowItemForCoins(int itemId)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("itemID", itemId);
		NetworkManager.AddRequest("dolphin__deliverSomeItemsForCoins", jsonTable, NetworkCallbacks.OnDeliver, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the coin price for skipping the show cooldown.
	/// </summary>
	public static void GetSkipDolphinShowTimerCoinPrice()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__skipShowCooldownPrice", jsonTable, NetworkCallbacks.OnDolphinShowCooldownSkipPrice, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Skips the show cooldown; the reply goes to OnDolphinShowCooldownSkip.
	/// </summary>
	public static void SkipDolphinShowCooldown()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("dolphin__skipShowCooldown", jsonTable, NetworkCallbacks.OnDolphinShowCooldownSkip, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the coin amount for delivering some items of one kind.
	/// </summary>
	public static void GetFillForCoinsPrice(int itemId)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("itemID", itemId);
		NetworkManager.AddRequest("dolphin__getDeliverSomeItemsForCoinsAmount", jsonTable, NetworkCallbacks.OnGetFillForCoinsPrice, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches information on running events for the session.
	/// </summary>
	public static void GetEvents()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("event__getRunningEventsInformation", jsonTable, NetworkCallbacks.GetEventsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Adds points to one event and passes Nothing as the cancel-check type.
	/// </summary>
	public static void IncreaseCollectEvent(int eventID, int amount)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("eventID", eventID);
		jsonTable.Add("amount", amount);
		NetworkManager.AddRequest("event__increasePoints", jsonTable, NetworkCallbacks.IncreaseCollectEventCallback, NetworkManager.RequestCancelCheckTypes.Nothing);
	}

	/// <summary>
	/// Receives the rewards of one event, identified by "eventID".
	/// </summary>
	public static void GetEventRewards(int eventID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("eventID", eventID);
		NetworkManager.AddRequest("event__receiveRewards", jsonTable, NetworkCallbacks.GetEventRewardsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Always sends "coins" as the boolean, unlike TurnFriendRewardCard, which adds the key only
	/// when true.
	/// </summary>
	public static void TurnEventFriendRewardCard(int eventID, bool withDiamonds)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("eventID", eventID);
		jsonTable.Add("coins", withDiamonds);
		NetworkManager.AddRequest("event__flipDecoEventReward", jsonTable, NetworkCallbacks.TurnEventFriendRewardCardCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Claims the rewards of the event identified by "eventID".
	/// </summary>
	public static void AcceptEventFriendRewards(int eventID)
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		jsonTable.Add("eventID", eventID);
		NetworkManager.AddRequest("event__claimDecoEventReward", jsonTable, NetworkCallbacks.AcceptEventFriendRewardsCallback, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Fetches the treasure cost before OpenTreasureChest.
	/// </summary>
	public static void GetTreasureCost()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("treasure__getTreasureCost", jsonTable, NetworkCallbacks.OnGetTreasureCost, NetworkManager.RequestCancelCheckTypes.Similar);
	}

	/// <summary>
	/// Opens the treasure chest; the reply goes to OnOpenChest.
	/// </summary>
	public static void OpenTreasureChest()
	{
		JsonTable jsonTable = new JsonTable();
		jsonTable.Add("ssid", GameManager.TestuserID);
		NetworkManager.AddRequest("treasure__openChest", jsonTable, NetworkCallbacks.OnOpenChest, NetworkManager.RequestCancelCheckTypes.Similar);
	}
}
