/*
 * Keeps the client's list of timed events in step with server replies and runs their countdowns.
 * Request methods check local conditions and then call NetworkRequests, and the matching Callback
 * methods update the static Events list and refresh the special offers display or an event page.
 * The component disables itself in Awake and is enabled once events arrive, so Update only counts
 * down after a list exists. The static methods reach the component through instance, so they need
 * Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoBehaviour
{
	private static EventManager instance;

	/// <summary>
	/// One cached atlas, replaced whenever an event with a different name asks for its atlas.
	/// </summary>
	private static UIAtlas eventAtlas;

	public static List<Event> Events { get; private set; }

	private void Awake()
	{
		instance = this;
		// Update stays off until a callback delivers events.
		enabled = false;
		Events = new List<Event>();
	}

	public static void GetEventsRequest()
	{
		// Events are only fetched for players at level 3 or higher.
		if (GameManager.Player.Level >= 3)
		{
			NetworkRequests.GetEvents();
		}
	}

	public static void GetEventsCallback(List<Event> events)
	{
		// Replaces the whole list with the server's copy.
		Events = events;
		instance.enabled = true;
		GameManager.UpdateSpecialOffersDisplay();
	}

	public static void GetEventCallback(Event e)
	{
		// A known ID replaces its entry in place; an unknown ID is appended and starts the
		// countdown.
		int num = Events.FindIndex((Event obj) => obj.ID == e.ID);
		if (num >= 0)
		{
			Events[num] = e;
		}
		else
		{
			Events.Add(e);
			instance.enabled = true;
		}
		GameManager.UpdateSpecialOffersDisplay();
	}

	public static void OpenEventPage(Event e)
	{
		// The page is built from the stored entry with e's ID, so it shows the list's current
		// data; nothing opens when the ID is not in the list.
		Event eventData = Events.Find((Event obj) => obj.ID == e.ID);
		if (eventData != null)
		{
			if (e is CollectEvent)
			{
				GameManager.GetGUIElement<GUIEventCollectOverview>().Initialize((CollectEvent)eventData);
			}
			else if (e is FriendRewardEvent)
			{
				GameManager.GetGUIElement<GUIEventFriendRewards>().Initialize((FriendRewardEvent)eventData);
			}
		}
	}

	public static void SpendCollectEventItemsRequest(Event e, int amount)
	{
		// Spending is only sent while the event still has time left.
		if (e.TimeRemaining > 0.0)
		{
			NetworkRequests.IncreaseCollectEvent(e.ID, amount);
		}
	}

	public static void SpendCollectEventItemsCallback(int eventID, int newAmount)
	{
		Event eventData = Events.Find((Event obj) => obj.ID == eventID);
		if (eventData != null)
		{
			if (eventData is CollectEvent)
			{
				((CollectEvent)eventData).AmountCollected = newAmount;
			}
			// Reopens the page so it shows the new collected amount.
			OpenEventPage(eventData);
		}
	}

	public static void GetEventRewardsRequest(Event e)
	{
		// Rewards are claimed only after the event's time has run out, and only while no friend's
		// farm is being visited.
		if (!GameManager.ActualVisitedFriendID.HasValue && e.TimeRemaining <= 0.0)
		{
			NetworkRequests.GetEventRewards(e.ID);
		}
	}

	public static void GetEventRewardsCallback(int eventID)
	{
		if (Events != null)
		{
			// Drops the claimed event; the two requests below then reload farm state and items.
			Events.RemoveAll((Event obj) => obj.ID == eventID);
		}
		GameManager.UpdateSpecialOffersDisplay();
		NetworkRequests.GetFarmOverview();
		NetworkRequests.GetItems();
	}

	public static void TurnFriendRewardEventCardCallback(int eventID, int rewardID)
	{
		FriendRewardEvent friendRewardEvent = Events.Find((Event obj) => obj.ID == eventID) as FriendRewardEvent;
		if (friendRewardEvent != null)
		{
			FriendRewardManager.Reward reward = friendRewardEvent.Rewards.Find((FriendRewardManager.Reward obj) => obj.ID == rewardID);
			if (reward != null)
			{
				reward.Opened = true;
			}
			((GUIEventFriendRewards)GameManager.GetGUIElement(typeof(GUIEventFriendRewards))).UpdateDisplay(reward);
		}
	}

	public static void ChangeFriendRewardEventPoints(int eventID, int newPoints)
	{
		FriendRewardEvent friendRewardEvent = Events.Find((Event obj) => obj.ID == eventID) as FriendRewardEvent;
		if (friendRewardEvent != null)
		{
			friendRewardEvent.Points = newPoints;
		}
	}

	public static UIAtlas GetEventAtlas(Event e)
	{
		// Loads "Events/EventAtlas_" plus the event name, so an event named X gives
		// Events/EventAtlas_X, and reuses the cached atlas while its name still matches.
		if (eventAtlas == null || eventAtlas.name != "EventAtlas_" + e.Name)
		{
			eventAtlas = Resources.Load<UIAtlas>("Events/EventAtlas_" + e.Name);
		}
		return eventAtlas;
	}

	private void Update()
	{
		foreach (Event value in Events)
		{
			// Each running event loses the frame time; a value can end slightly below zero and
			// then stops changing.
			if (value.TimeRemaining > 0.0)
			{
				value.TimeRemaining -= Time.deltaTime;
			}
		}
	}

	public abstract class Event
	{
		public int ID;

		public string Name;

		public double TimeRemaining;
	}

	public class CollectEvent : Event
	{
		public int AmountCollected;

		public int ItemID;

		public List<CollectEventMilestone> Milestones;
	}

	public class CollectEventMilestone
	{
		public int Tier;

		public int Amount;

		public int RewardBuildingID;

		public int RewardMoney;

		public int RewardDiamonds;

		public List<ProductionManager.Item> RewardItems;
	}

	public class FriendRewardEvent : Event
	{
		public int Points;

		public List<FriendRewardManager.Reward> Rewards;

		public List<int> RewardLevels;
	}
}
