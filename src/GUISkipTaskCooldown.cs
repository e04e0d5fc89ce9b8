/*
 * Popup for finishing a task early at a given cost. Initialize shows the cost and the task's
 * StartTime as hours, minutes and seconds, and keeps both for OnClickFinish. Close also tells
 * TaskManager to close the task window.
 */
using UnityEngine;

public class GUISkipTaskCooldown : GUIBase
{
	[SerializeField]
	private UILabel labelCost;

	[SerializeField]
	private UILabel labelTimer;

	public void Initialize(TaskManager.Task task, int cost)
	{
		this.labelCost.text = cost.ToString();

		this.labelTimer.text = TimeAddon.ConvertSecondsToTimeString((int)task.StartTime,TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);

		data = task;
		this.cost = cost;
	}

	public void OnClickFinish()
	{
		if(GameManager.Player.Coins >= cost)
		{
			// When the player can pay, the request is sent only if more than one second remains;
			// otherwise a warning popup appears. The window closes in both cases.
			if(data.StartTime > 1.0f)
			{
				TaskManager.SkipTaskCooldownRequest(data);
			}

			else
			{
				PopupManager.NewPopup(TranslationManager.GetTranslation("warning_timerBelowZero"), TranslationManager.GetTranslation("Okay"));
			}

			OnClickClose();
		}

		else
		{
			GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
		}
	}

	public void OnClickClose()
	{
		GameManager.CloseOpenWindow();
	}

	public override void Close()
	{
		TaskManager.CloseTaskWindow();
		base.Close();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == false)
		{
			OnClickClose();
		}
	}

	TaskManager.Task data { get; set; }
	int cost { get; set; }
}
