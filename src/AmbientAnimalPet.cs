/*
 * Adds pet behaviour used by the cat and dog: a name label and a sleep label. A click is handled
 * differently for a numbered pet, a quest animal and a friend's animal. A delayed coin particle
 * effect is started when digging.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AmbientAnimalPet : AmbientAnimal
{
	public ParticleSystem GiveMoneyParticlePrefab;

	public GameObject CharacterModel;

	public Camera CharacterCamera;

	protected UIObjectInfoDisplay DisplayPetName;

	protected UIObjectInfoDisplay DisplaySleep;

	protected UIObjectInfoDisplay DisplayWakeUpPin;

	/// <summary>
	/// Set through ChangeSleepStatus and read by subclasses when choosing between Sleep and Dig.
	/// </summary>
	protected bool IsAsleep;

	/// <summary>
	/// Null for quest and friend animals. Action checks this to decide what a click does.
	/// </summary>
	public int? PetID { get; private set; }

	public WildlifeQuestManager.WildlifeQuestType PetType { get; private set; }

	public void InitializePet(WildlifeQuestManager.WildlifeQuestType petType, int petID, string petName)
	{
		PetType = petType;
		PetID = petID;
		ChangeName(petName);
	}

	public void InitializeQuestAnimal()
	{
		PetID = null;
		SetFinishedDisplay(true);
	}

	public void InitializeFriendAnimal(string petName)
	{
		PetID = null;
		ChangeName(petName);
	}

	public void ChangeSleepStatus(bool isAsleep)
	{
		IsAsleep = isAsleep;
		// The sleep display is created only if none exists while asleep, and destroyed on waking.
		if (isAsleep && DisplaySleep == null)
		{
			DisplaySleep = ObjectInfoDisplayManager.CreateSleepDisplay(transform);
		}
		else if (!isAsleep && DisplaySleep != null)
		{
			ObjectInfoDisplayManager.DestroyDisplay(DisplaySleep);
		}
		SetFinishedDisplay(isAsleep);
	}

	public void ChangeName(string newName)
	{
		if (DisplayPetName == null)
		{
			DisplayPetName = ObjectInfoDisplayManager.CreateNameDisplay(transform);
			DisplayPetName.SetMoveAction(new Vector3(0f, 0.5f, 0f), 1f);
		}
		DisplayPetName.ChangeText(newName);
	}

	public override void Action()
	{
		if (PetID.HasValue)
		{
			if (IsAsleep)
			{
				WildlifeQuestManager.WakeUpPet(PetType, PetID.Value);
			}
			else
			{
				((GUIWildlifeQuestPetInfo)GameManager.GetGUIElement(typeof(GUIWildlifeQuestPetInfo))).Initialize(PetType, PetID.Value);
			}
		}
		else
		{
			WildlifeQuestManager.ClickedQuestAnimal();
		}
		base.Action();
	}

	public IEnumerator GiveCoin(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The particle is parented 0.4 above the animal and destroyed after 2 seconds.
		ParticleSystem ps = Instantiate(GiveMoneyParticlePrefab);
		ps.transform.SetParent(transform);
		ps.transform.localPosition = new Vector3(0f, 0.4f, 0f);
		Destroy(ps.gameObject, 2f);
	}
}
