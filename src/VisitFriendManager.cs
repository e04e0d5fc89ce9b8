/*
 * Runs a friend-visit minigame in which one mole is spawned on the friend's owned extensions for
 * each value counted in PinsRemaining. Initialize swaps the action bar for the visit GUI and shows
 * either a start dialog or a nothing-to-do dialog. It also starts the one-time tutorial hints. A
 * click sends a request, and the callback hides the clicked mole; when PinsRemaining reaches 0 it
 * shows the completion dialog. A coroutine repeats a hint while no mole has been clicked yet.
 */
using System.Collections;
using System.Collections.Generic;
using Circus.Dialogs;
using UnityEngine;

public class VisitFriendManager : MonoBehaviour
{
    private const string VisitorTutorialKey = "dialog_Visitor";

    private static VisitFriendManager instance;

    [SerializeField]
    private AmbientAnimalMole moleAnimalPrefab;

    private float _timer;

    [Tooltip("In Seconds")] [SerializeField]
    private float _waitTillHintDur = 20f;

    private bool _minigameActive;

    private static AmbientAnimal animalClicked { get; set; }

    public static int PinsRemaining { get; set; }

    private List<AmbientAnimalMole> instantiatedFriendFarmAnimals { get; set; }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Method which is called when the visiting mode
    /// is entered and initializes it.
    /// </summary>
    public static void Initialize()
    {
        // clear list
        instance.instantiatedFriendFarmAnimals = new List<AmbientAnimalMole>(); 

        // Take all owned extensions. We will use them later.
        List<Extension> ownedExtensions = ExtensionManager.Extensions.FindAll(obj => obj.Data.Owned);

        // Setting & instantiating how many visitors left we have to interact with in friendsfarm
        for (int i = 0; i < PinsRemaining; i++)
        {
            // Spawns exactly PinsRemaining moles, so no mole spawns when that value is zero or
            // negative.
            var instantiatedFriendFarmAnimal =
                (Instantiate(instance.moleAnimalPrefab.gameObject) as GameObject).GetComponent<AmbientAnimalMole>();

            instantiatedFriendFarmAnimal.InitializeOnFriendFarm(ownedExtensions);

            instance.instantiatedFriendFarmAnimals.Add(instantiatedFriendFarmAnimal);
        }

        // Initialize GUI
        GameManager.GetGUIElement(typeof(GUIActionBar)).Close();

        GameManager.GetGUIElement(typeof(GUIVisitFriendBar)).Open();

        // The visited friend's ID must have a value and appear in PlayersFriend, because the
        // result is used without a null check.
        RelationsManager.RelatedPlayer tempRelatedPlayer = RelationsManager.PlayersFriend.Find(obj => obj.ID == GameManager.ActualVisitedFriendID.Value);
        
        CircusShowManager.UpdateCircusTentModel(tempRelatedPlayer.Level);

        ((GUIVisitFriendHUD)GameManager.GetGUIElement(typeof(GUIVisitFriendHUD))).Initialize(tempRelatedPlayer);

        // Starting text
        if (PinsRemaining > 0)
        {
            instance._minigameActive = true;
            GameManager.GetGUIElement<GUIVisitFriendStart>().Initialize(tempRelatedPlayer.Name);
            
            // Tutorial text
            int tempVisitTutorial = PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 1);
            // The per-player counter defaults to 1. At 3 or above the tutorial part is skipped,
            // while the start dialog has already been shown.
            if (tempVisitTutorial >= 3)
                return;

            // UI anpassen
            GameManager.GetGUIElement<GUIPlayerData>().ShowHUDRight(false);

            instance.StartCoroutine(instance.CheckIfUserIsStupid());

            DialogManager.ShowDialog(new Dialog()
            {
                DialogType = Dialog.DialogTypes.SmallRight,
                TransKeyMain = "hint_VisitorTutorial",
                DialogMode = Dialog.InteractionMode.TapToContinue
            });

            // The list has at least one mole here, because PinsRemaining is positive.
            var visitTargetTransform = instance.instantiatedFriendFarmAnimals[0].transform;
            CameraController.CenterOnPoint(visitTargetTransform.position.xz(), 2.2f, 3.5f);
        }
        else
        {
            instance._minigameActive = false;
            GameManager.GetGUIElement<GUIVisitFriendNothingToDo>().Initialize(tempRelatedPlayer.Name);
        }
    }

    public static void ClickAnimalRequest(AmbientAnimal animal)
    {
    // Ignores clicks once no pins remain.
    if (PinsRemaining <= 0)
    {
        return;
    }
        GameManager.LastSelectedTransform = animal.transform;
        // Stored so that ClickAnimalCallback knows which mole to hide when the reply arrives.
        animalClicked = animal;
        
        NetworkRequests.ClickVisitedFriendPin();
    }

    public static void CameraToNextAnimal()
    {
        if (PinsRemaining > 0)
        {
            foreach (var uninteractedAnimal in instance.instantiatedFriendFarmAnimals)
            {
                // Moles that were already clicked are inactive and skipped. CenterOnPoint is
                // called for each active mole in list order.
                if (!uninteractedAnimal.gameObject.activeSelf) continue;

                var visitTargetTransform = uninteractedAnimal.transform;
                CameraController.CenterOnPoint(visitTargetTransform.position.xz(), 3f, 3.5f);
            }
        }
    }

    public static void ClickAnimalCallback()
    {
        animalClicked.SetFinishedDisplay(false);

        animalClicked.gameObject.SetActive(false);
        
        // This test expects PinsRemaining to have been lowered before the callback runs.
        if (PinsRemaining == 0)
        {
            RelationsManager.RelatedPlayer tempRelatedPlayer = RelationsManager.PlayersFriend.Find(obj => obj.ID == GameManager.ActualVisitedFriendID.Value);
            (GameManager.GetGUIElement(typeof(GUIVisitFriendCompleted)) as GUIVisitFriendCompleted).Initialize(tempRelatedPlayer.Name);

            // Move text to HomeButton
            if (PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 4) < 3)
            {
                GameManager.GetGUIElement<GUIVisitFriendBar>().HighlightHomeButton();
            }
        }
    }

    IEnumerator CheckIfUserIsStupid()
    {
        // Repeats while no mole has been clicked, since PinsRemaining still equals the spawned
        // count, and while the minigame is active. With the default of 20, the timer passes the
        // threshold after 21 one-second ticks; the hint then shows and the count restarts from 0.
        while (PinsRemaining == instantiatedFriendFarmAnimals.Count && _minigameActive)
        {
            if (_timer > _waitTillHintDur)
            {
                DialogManager.ShowDialog(new Dialog()
                {
                    DialogInBackground = true,
                    DialogType = Dialog.DialogTypes.SmallLeftMonkey,
                    TransKeyMain = "hint_FriendMinigame",
                    DialogMode = Dialog.InteractionMode.TapToContinue
                });

                _timer = 0;
            }

            yield return new WaitForSeconds(1);
            _timer++;
        }

        yield return null;
    }
    public static void DeletePlayerPrefs()
    {
        // Removes only the key named by VisitorTutorialKey.
        PlayerPrefs.DeleteKey(VisitorTutorialKey);
    }
}
