/*
 * Tracks progress toward the confetti fountain's next treasure chest and what that chest holds,
 * and drives the fountain's fill display. Setting either count through its property recomputes the
 * fill at once, while SetTreasure writes the fields directly and recomputes only while the
 * fountain is enabled. Opening a chest centres the camera, disables the fountain and plays its
 * treasure animation with the server data attached. When the animation finishes, that data is
 * applied, the fill is recomputed and the fountain is enabled again.
 */
using JsonWorkaround;
using JsonWorkaround.Extensions;
using UnityEngine;

public class ConfettiManager : MonoBehaviourSingleton<ConfettiManager>
{
	#region inspector
	public int RewardIemId;
	public int RewardBuildingId;
	public int RewardExperience = 0;
	public int RewardPremium = 0;
    public int RewardFragment = 0;
	#endregion

	#region public attributes
	public int ConfettiHave
	{
		get
		{
			return _confettiHave;
		}
		set
		{
			_confettiHave = value;
			UpdateFountain();
		}
	}
    public int ConfettiNeed
	{
		get
		{
			return _confettiNeed;
		}
		set
		{
			_confettiNeed = value;
			UpdateFountain();
		}
	}
	public int CurrentChestId = -1;
	public int RewardMoney = 10000;
	#endregion

	#region private attributes
	private int _confettiHave = 50;
    private int _confettiNeed = 200;
	#endregion

	protected void UpdateFountain()
	{
		// A zero count gives an empty fill and keeps the division below from dividing by zero;
		// otherwise 50 of 200 gives 0.25.
		if(_confettiHave == 0 || _confettiNeed == 0)
		{
			BuildingConfettiFountain.Instance.FillState = 0;
		}
		else
		{
			BuildingConfettiFountain.Instance.FillState = (float)_confettiHave / (float)_confettiNeed;
		}
	}

	/// <summary>
	/// The server's next chest: the confetti collected and needed and what the chest holds. The
	/// fountain shows the new fill only while it is enabled; during the treasure animation the
	/// end of the animation refreshes it.
	/// </summary>
	public void SetTreasure(int chestId, int confettiHave, int confettiNeed, int money, int premium, int experience, int itemId, int buildingId)
	{
		CurrentChestId = chestId;
		_confettiHave = confettiHave;
		_confettiNeed = confettiNeed;
		RewardMoney = money;
		RewardPremium = premium;
		RewardExperience = experience;
		RewardIemId = itemId;
		RewardBuildingId = buildingId;
		if (BuildingConfettiFountain.Instance != null && BuildingConfettiFountain.Instance.IsEnabled)
		{
			UpdateFountain();
		}
	}

	public void OnOpenChest(JsonObject data)
	{
		CameraController.CenterOnPoint(((Component)BuildingConfettiFountain.Instance).transform.position.xz(), 1f);
		BuildingConfettiFountain.Instance.IsEnabled = false;
		BuildingConfettiFountain.Instance.PlayCollectTreasureAnimation(OnFinishedFountainAnimation, new object[]{data});
	}

	private void OnFinishedFountainAnimation(params object[] parameter)
	{
		if(parameter == null) return;
		if(parameter.Length < 1) return;

		// The data arrives as the single element of the array built in OnOpenChest.
		JsonObject data = parameter[0] as JsonObject;
		if(data == null) return;

		// The data is applied while the fountain is still disabled, so the refresh below is what
		// shows the new fill.
		NetworkCallbacks.UpdateRepeatingData(data, true, true, true);

		UpdateFountain();
		BuildingConfettiFountain.Instance.IsEnabled = true;
	}
}
