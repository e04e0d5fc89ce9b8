/*
 * Runs a timed wildlife quest and the player's pets. A quest arrives through
 * InitializeWildlifeQuest. Once its StartTime has counted down, a start request goes to the server
 * for cat or dog quests, and the callback stores the reward, marks the quest running and places a
 * quest animal on a randomly chosen owned extension. Pets are kept in actualPets, matched by pet
 * type together with ID, and UpdatePet keeps one spawned AmbientAnimalPet per pet in step with its
 * data, including when its SleepTime runs out. Friend-farm pets are spawned only for display and
 * are not tracked.
 */
using System.Collections.Generic;
using UnityEngine;

public class WildlifeQuestManager : MonoBehaviour
{
    /// <summary>
    /// StartTime is the number of seconds before the quest can start and is counted down in Update.
    /// The start callback fills only one of RewardMoney or RewardExp.
    /// </summary>
    public class WildlifeQuest
    {
        public bool IsFinished;
        public int PetKeepCost;
        public int PetLookType;
        public bool IsRunning;
        public int RewardExp;
        public int RewardMoney;
        public float StartTime;
        public WildlifeQuestManager.WildlifeQuestType Type;
    }

    /// <summary>
    /// SleepTime is the number of seconds the pet stays asleep and is counted down in Update; zero
    /// or less counts as awake.
    /// </summary>
    public class Pet
    {
        public int ID;
        public float LastPayoutTime;
        public int LookType;
        public string Name;
        public WildlifeQuestManager.WildlifeQuestType PetType;
        public float SleepTime;
    }

    public class PetTypeConfig
    {
        public int MoneyAmount;
        public int MoneyInterval;
        public WildlifeQuestManager.WildlifeQuestType PetType;
        public int RenameCost;
    }

    public enum WildlifeQuestType
    {
        Cat,
        Dog,
        Raccoon,
        Deer,
        Mole
    }

    public static WildlifeQuestManager Instance;

    [SerializeField]
    private AmbientAnimalCat catPrefab;

    [SerializeField]
    private AmbientAnimalDog dogPrefab;

    public Transform RootWildlife;

    [SerializeField]
    private GUIWildlifeQuestButton wildlifeQuestButton;

    /// <summary>
    /// Pet data for the player's own farm; InitializePets replaces the whole list.
    /// </summary>
    private List<Pet> actualPets = new List<Pet>();

    public static WildlifeQuest ActualWildlifeQuest { get; private set; }

    public static List<Pet> ActualPets
    {
        get
        {
            return Instance.actualPets;
        }
    }

    public static List<PetTypeConfig> PetConfig { get; private set; }

    /// <summary>
    /// Spawned own-farm pets, searched by pet type and ID so that UpdatePet reuses an existing
    /// animal. Friend pets are never added here.
    /// </summary>
    private readonly List<AmbientAnimalPet> instantiatedPets = new List<AmbientAnimalPet>();

    /// <summary>
    /// Spawned quest animals. While this list holds any, InstantiateQuestAnimal spawns nothing.
    /// </summary>
    private readonly List<AmbientAnimal> instantiatedQuestAnimals = new List<AmbientAnimal>();

    public static void InitializeWildlifeQuest(WildlifeQuest quest)
    {
        ActualWildlifeQuest = quest;

        // A positive StartTime means the new quest is still waiting, so animals left from the
        // previous quest are taken down, iterating back to front while destroying them.
        if (ActualWildlifeQuest.StartTime > 0f && Instance.instantiatedQuestAnimals != null && Instance.instantiatedQuestAnimals.Count > 0)
        {
            for (int i = Instance.instantiatedQuestAnimals.Count - 1; i >= 0; i--)
            {
                AmbientAnimal animal = Instance.instantiatedQuestAnimals[i];
                animal.SetFinishedDisplay(false);
                Destroy(animal.gameObject);
            }

            Instance.instantiatedQuestAnimals.Clear();
        }

        // A quest whose time is already up and that is not running is started at once instead of
        // waiting for Update.
        if (ActualWildlifeQuest.StartTime <= 0f && ActualWildlifeQuest.IsRunning == false)
        {
            StartWildlifeQuestRequest();
        }

        Instance.wildlifeQuestButton.UpdateButton();
    }

    public static void StartWildlifeQuestRequest()
    {
        if (ActualWildlifeQuest.StartTime <= 0f)
        {
            // Only Cat and Dog have start requests; any other type sends nothing.
            switch (ActualWildlifeQuest.Type)
            {
                case WildlifeQuestType.Cat:
                    NetworkRequests.StartCatWildlifeQuest();
                    break;
                case WildlifeQuestType.Dog:
                    NetworkRequests.StartDogWildlifeQuest();
                    break;
            }
        }
    }

    public static void StartWildlifeQuestCallback(bool isMoneyReward, int reward, int petLookType, int petKeepCost)
    {
        // The server sends one reward value, stored as money or as experience depending on the
        // flag; the other field keeps whatever it held before.
        if (isMoneyReward)
        {
            ActualWildlifeQuest.RewardMoney = reward;
        }
        else
        {
            ActualWildlifeQuest.RewardExp = reward;
        }
        ActualWildlifeQuest.PetLookType = petLookType;
        ActualWildlifeQuest.PetKeepCost = petKeepCost;
        ActualWildlifeQuest.IsRunning = true;
        Instance.wildlifeQuestButton.UpdateButton();
        Instance.InstantiateQuestAnimal();
    }


    public static void FinishQuestRequest(bool keep = false, string petName = "")
    {
        switch (ActualWildlifeQuest.Type)
        {
            case WildlifeQuestType.Cat:
                NetworkRequests.FinishCatWildlifeQuest(keep, petName);
                break;
            case WildlifeQuestType.Dog:
                NetworkRequests.FinishDogWildlifeQuest(keep, petName);
                break;
        }
    }

    public static void ClickedQuestAnimal()
    {
        switch (ActualWildlifeQuest.Type)
        {
            case WildlifeQuestType.Dog:
            case WildlifeQuestType.Cat:
                GameManager.GetGUIElement(typeof(GUIWildlifeQuestPetFinish)).Open();
                break;
        }
    }

    private void InstantiateQuestAnimal()
    {
        if (instantiatedQuestAnimals.Count <= 0)
        {
            List<Extension> availableExtensions = ExtensionManager.Extensions.FindAll(obj => obj.Data.Owned);
            // Seeding from StartTime ties the pick to the quest: the same StartTime with the same
            // owned extensions picks the same index. Example: a StartTime of 1.25 gives seed
            // 12500. This also resets Unity's shared random state for all later Random calls.
            Random.seed = (int)(ActualWildlifeQuest.StartTime * 10000);
            int id = Random.Range(0, availableExtensions.Count);

            GameObject animalPrefab = ReturnAnimalPrefab(ActualWildlifeQuest.Type);

            AmbientAnimalPet animal = Instantiate(animalPrefab, availableExtensions[id].transform.position, Quaternion.identity).GetComponent<AmbientAnimalPet>();
            animal.transform.SetParent(RootWildlife);
            animal.InitializeQuestAnimal();
            instantiatedQuestAnimals.Add(animal);

            // The model is switched on in case the prefab has it inactive.
            if (animal.CharacterModel != null)
            {
                if (animal.CharacterModel.activeSelf == false)
                {
                    animal.CharacterModel.SetActive(true);
                }
            }

            if (animal.CharacterModel != null)
            {
                if (animal.CharacterModel.activeSelf)
                {
                    animal.InitializeQuestAnimal();
                    instantiatedQuestAnimals.Add(animal);
                }
            }
        }
    }

    public static void InitializePetTypeConfig(List<PetTypeConfig> petConfig)
    {
        PetConfig = petConfig;
    }

    public static void InitializePets(List<Pet> pets)
    {
        // The incoming list becomes the pet list before the loop, so each UpdatePet finds its pet
        // at that pet's own index and mostly spawns or refreshes the model.
        Instance.actualPets = pets;
        for (int i = ActualPets.Count - 1; i >= 0; i--)
        {
            Pet pet = ActualPets[i];
            UpdatePet(pet);
        }
    }

    public static void UpdatePet(Pet pet)
    {
        // Pets are identified by type and ID together, so a cat and a dog can share an ID.
        var petIndex = ActualPets.FindIndex(obj => obj.PetType == pet.PetType && obj.ID == pet.ID);
        // A known pet is replaced in place and a new one is appended. Then the matching spawned
        // animal, or a newly spawned one, gets ChangeSleepStatus with whether SleepTime is zero or
        // less.
        if (petIndex >= 0 && petIndex < ActualPets.Count)
        {
            Instance.actualPets[petIndex] = pet;
        }
        else
        {
            Instance.actualPets.Add(pet);
        }

        (Instance.instantiatedPets.Find(obj => obj.PetType == pet.PetType && obj.PetID == pet.ID) ?? Instance.InstantiatePet(pet)).ChangeSleepStatus(pet.SleepTime <= 0f);

    }

    public static void InitializeFriendFarmPets(List<Pet> pets)
    {
        // A null list counts as empty. While a friend is being visited, InstantiatePet gives these
        // animals only a name and leaves them out of instantiatedPets.
        for (int i = (pets != null ? pets.Count : 0) - 1; i >= 0; i--)
        {
            Pet pet = pets[i];
            Instance.InstantiatePet(pet);
        }
    }

    public static void WakeUpPet(WildlifeQuestType petType, int petID)
    {
        // Only a known pet of type Cat or Dog sends a wake-up request.
        Pet pet = ActualPets.Find(obj => obj.PetType == petType && obj.ID == petID);
        if (pet != null)
        {
            switch (pet.PetType)
            {
                case WildlifeQuestType.Cat:
                    NetworkRequests.WakeUpPetCat(pet.ID);
                    break;
                case WildlifeQuestType.Dog:
                    NetworkRequests.WakeUpPetDog(pet.ID);
                    break;
            }
        }
    }

    public static void RenamePet(WildlifeQuestType petType, int petID, string newName)
    {
        // The type is sent as its lowercased enum name, for example "cat" or "raccoon".
        NetworkRequests.RenamePet(petType.ToString().ToLower(), petID, newName);
    }

    public static void RenamePetCallback(WildlifeQuestType petType, int petID, string newName)
    {
        Pet pet = ActualPets.Find(obj => obj.PetType == petType && obj.ID == petID);
        if (pet != null)
        {
            pet.Name = newName;
            // Only spawned pets that have an ID can match; if none matches, only the data is
            // renamed.
            AmbientAnimalPet ambientAnimal = Instance.instantiatedPets.Find(obj => obj.PetType == petType && obj.PetID.HasValue && obj.PetID.Value == petID);
            if (ambientAnimal != null)
            {
                ambientAnimal.ChangeName(newName);
            }
        }
    }

    private AmbientAnimalPet InstantiatePet(Pet pet)
    {
        List<Extension> availableExtensions = ExtensionManager.Extensions.FindAll(obj => obj.Data.Owned);
        // The seed mixes the pet ID with a draw from the current random state, so the placement
        // can differ between calls.
        Random.seed = pet.ID + Random.Range(1, 10000);
        int id = Random.Range(0, availableExtensions.Count);
        var closeToAnimal = false;
        // Up to 25 passes redraw the extension whenever a spawned pet stands within 2 units of the
        // current pick. The loop ends early only while no close pet has been found in any pass so
        // far, and the last pick is used whatever its distance.
        for (int i = 0; i < 25; i++)
        {
            for (int ii = 0; ii < instantiatedPets.Count; ii++)
            {
                var animal = instantiatedPets[ii];

                if (animal != null && Vector3.Distance(animal.gameObject.transform.position, availableExtensions[id].transform.position) < 2f)
                {
                    closeToAnimal = true;
                    id = Random.Range(0, availableExtensions.Count);
                }
            }
            if (!closeToAnimal)
            {
                break; //don't repeat attempt if 2 are not close to other
            }             
        }

        var animalPrefab = ReturnAnimalPrefab(pet.PetType);

        AmbientAnimalPet animal2 = Instantiate(animalPrefab, availableExtensions[id].transform.position, Quaternion.identity).GetComponent<AmbientAnimalPet>();

        // Own-farm pets get their type, ID and name and are tracked for later lookups; on a
        // friend's farm only the name is set and the animal is not tracked.
        if (!GameManager.ActualVisitedFriendID.HasValue)
        {
            animal2.InitializePet(pet.PetType, pet.ID, pet.Name);
            instantiatedPets.Add(animal2);
        }
        else
        {
            animal2.InitializeFriendAnimal(pet.Name);
        }

        // The model is switched on in case the prefab has it inactive.
        if (animal2.CharacterModel != null)
        {
            if (animal2.CharacterModel.activeSelf == false)
            {
                animal2.CharacterModel.SetActive(true);
            }
        }

        return animal2;
    }

    private GameObject ReturnAnimalPrefab(WildlifeQuestType questType)
    {
        // Cat maps to the cat prefab; every other type, including Raccoon, Deer and Mole, maps to
        // the dog prefab.
        switch (questType)
        {
            case WildlifeQuestType.Cat:
                return catPrefab.gameObject;
            case WildlifeQuestType.Dog:
                return dogPrefab.gameObject;
            default:
                return dogPrefab.gameObject;
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        // Quest countdown: the start request is sent once, on the frame StartTime reaches zero or
        // less.
        if (ActualWildlifeQuest != null)
        {
            if (ActualWildlifeQuest.StartTime > 0f)
            {
                ActualWildlifeQuest.StartTime -= Time.deltaTime;
                if (ActualWildlifeQuest.StartTime <= 0f)
                {
                    StartWildlifeQuestRequest();
                }
            }
        }
        if (ActualPets != null)
        {
            // Sleeping pets count down, and on the frame a pet wakes, UpdatePet refreshes its
            // spawned animal.
            for (int i = ActualPets.Count - 1; i >= 0; i--)
            {
                Pet pet = ActualPets[i];
                if (pet != null)
                {
                    if (pet.SleepTime > 0)
                    {
                        pet.SleepTime -= Time.deltaTime;
                        if (pet.SleepTime <= 0)
                        {
                            UpdatePet(pet);
                        }
                    }
                }
            }
        }
    }
}
