/*
 * Places a mole at a random unblocked spot on a friend's farm and switches it between hidden and
 * visible on random timers. It can only be clicked while visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmbientAnimalMole : AmbientAnimal
{
	public bool IsHidden => isHidden;

	private bool isHidden;

	public void InitializeOnFriendFarm(List<Extension> extensions)
	{
		// Picks a random extension and a point in its rectangle, with StartPos.y and EndPos.y
		// giving z. It rounds either x or z at random and repeats until the spot is not blocked.
		// An empty list makes the indexer throw.
		do
		{
			ExtensionManager.ExtensionData data = extensions[Random.Range(0, extensions.Count)].Data;
			transform.position = new Vector3(
				Random.Range(data.StartPos.x, data.EndPos.x),
				0f,
				Random.Range(data.StartPos.y, data.EndPos.y)
			);

			transform.position = Random.Range(0, 2) == 0
				? new Vector3(Mathf.Round(transform.position.x), transform.position.y, transform.position.z)
				: new Vector3(transform.position.x, transform.position.y, Mathf.Round(transform.position.z));
		} while (BuildingManager.IsBlockedForAnimals(transform.position));

		transform.localEulerAngles = new Vector3(0f, Random.value * 360f, 0f);
		isHidden = Random.Range(0, 2) == 0;
		SetFinishedDisplay(true);
	}

	protected override void FixedUpdate()
	{
		// Replaces the base update, so the mole never travels. It only counts Timer down and
		// toggles its hidden state.
		Timer -= Time.fixedDeltaTime;
		if (Timer <= 0f)
		{
			SetNewAction();
		}
	}

	public override void Action()
	{
		if (!isHidden)
		{
			VisitFriendManager.ClickAnimalRequest(this);
			base.Action();
		}
	}

	protected override void SetNewAction()
	{
		isHidden = !isHidden;
		Animator.SetBool("Hide", isHidden);
		// Hidden spells last 2 to 8 seconds and visible ones 1.2 to 4 seconds.
		Timer = isHidden ? (Random.Range(2f, 8f)) : (Random.Range(1.2f, 4f));
		if (isHidden)
		{
			FinishedDisplay.Deactivate();
		}
		else
		{
			FinishedDisplay.Activate();
			FinishedDisplay.PlaceInfoDisplay();
		}
	}

	public override void SetFinishedDisplay(bool setActive)
	{
		if (setActive)
		{
			if (FinishedDisplay == null)
			{
				FinishedDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay2(transform);
				FinishedDisplay.ChangeButtonEvent(new EventDelegate(Action));
				FinishedDisplay.SetMoveAction(new Vector3(0f, 1.25f, 0f), 1f);
			}
		}
		else if (FinishedDisplay != null)
		{
			ObjectInfoDisplayManager.DestroyDisplay(FinishedDisplay);
		}
	}
}
