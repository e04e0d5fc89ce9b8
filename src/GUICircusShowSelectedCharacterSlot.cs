/*
 * Shows one fixed position of the show's selected cast by mirroring
 * CircusShowManager.SelectedCharsForShow at index slotID. FixedUpdate re-runs UpdateSlot every 0.1
 * seconds, which removes from the show a held character that has started training or a cooldown,
 * then copies whatever occupies the index. A tap removes the character from the show; holding for
 * 0.25 seconds scrolls the actor list to that character and, after about one more second, jumps
 * the camera to it.
 */
using System.Collections;
using Characters;
using Characters.Artists;
using Circus.Dialogs;
using Circus.Tutorials;
using UnityEngine;

public class GUICircusShowSelectedCharacterSlot : MonoBehaviour
{
    [SerializeField] private UIProgressBar barHappiness;
    [SerializeField] private GameObject buttonMain;
    [SerializeField] private GameObject containerActive;
    [SerializeField] private GameObject containerHoldOverlay;
    [SerializeField] private GameObject containerNotActive;
    [SerializeField] private UILabel labelHappiness;
    [SerializeField] private UILabel labelLevel;
    /// <summary>
    /// Index into SelectedCharsForShow that this slot displays, set per slot in the inspector.
    /// </summary>
    [SerializeField] private int slotID;
    [SerializeField] private UISprite spriteChar;
    [SerializeField] private UISprite spriteFill;
    /// <summary>
    /// Null while the slot is empty; press and release then do nothing.
    /// </summary>
    private CircusCharacterModel character;
    /// <summary>
    /// Set after a 0.25 second hold, so the click on release does not remove the character.
    /// </summary>
    private bool noClick;
    private float updateTimer = 0.1f;

    public bool ClicksNotAllowed { get; set; }

    public void OnClickButton()
    {
        if (ClicksNotAllowed)
        {
            if (TutorialManager.InTutorial)
            {
                DialogManager.ShowBlockedUserActionDialog();
            }
            return;
        }
        if (noClick)
        {
            return;
        }
        if (character != null)
        {
            CircusShowManager.RemoveActorFromShow(character);
            // Cleared at once, so a second tap before the next refresh does nothing.
            character = null;
        }
    }

    public void OnPressButton()
    {
        if (ClicksNotAllowed || TutorialManager.InTutorial && GameManager.Player.Level == 1)
        {
            return;
        }
        if (character == null)
        {
            return;
        }
        noClick = false;
        StartCoroutine(FillCircleSprite());
    }

    public void OnReleaseButton()
    {
        if (ClicksNotAllowed || TutorialManager.InTutorial && GameManager.Player.Level == 1)
        {
            return;
        }
        if (character == null)
        {
            return;
        }
        containerHoldOverlay.SetActive(false);
        StopAllCoroutines();
        spriteFill.fillAmount = 0f;
    }

    /// <summary>
    /// Shows the empty look without clearing character; the next UpdateSlot restores the real
    /// content.
    /// </summary>
    public void ResetSlot()
    {
        containerActive.SetActive(false);
        containerNotActive.SetActive(true);
    }

    private IEnumerator FillCircleSprite()
    {
        containerHoldOverlay.SetActive(true);
        spriteFill.fillAmount = 0f;
        var postition = transform.position;
        var time = 0f;
        while (time < 0.25f)
        {
            time += Time.deltaTime;
            if (!transform.position.Equals(postition))
            {
                spriteFill.fillAmount = 0f;
                break;
            }
            if (time >= 0.25f)
            {
                noClick = true;
            }
            yield return new WaitForEndOfFrame();
        }
        // Not forced, so this only scrolls when the list has six or more slots; it also runs when
        // movement cut the wait short.
        GUICircusShowNew.CenterOnActor(character);
        while (spriteFill.fillAmount < 1f)
        {
            spriteFill.fillAmount += Time.deltaTime;
            if (!transform.position.Equals(postition))
            {
                spriteFill.fillAmount = 0f;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        // Only a completed fill jumps; movement resets the fill to 0 and skips this.
        if (spriteFill.fillAmount >= 1f)
        {
            GameManager.ForceCloseAllPopups();
            NetworkRequests.SaveStat("Jump_to_Show_Actor", 1);
            ArtistManager.Instance.MoveCameraToActor(character, true, false, true, false);
            containerHoldOverlay.SetActive(false);
            spriteFill.fillAmount = 0f;
            StopAllCoroutines();
        }
    }

    private void FixedUpdate()
    {
        updateTimer -= Time.fixedDeltaTime;
        if (updateTimer <= 0)
        {
            UpdateSlot();
            updateTimer = 0.1f;
        }
    }

    private void UpdateSlot()
    {
        if (character != null)
        {
            var trainingTimeLeft = character.TrainingStarttime + character.TrainingTimer - Time.realtimeSinceStartup;
            // A selected character that is training or cooling down is removed from the show;
            // because of the return, the display keeps its old content until the next refresh 0.1
            // seconds later.
            if (trainingTimeLeft >= 0 || character.ModelTrainingState != CircusCharacterModel.TrainingState.NotTraining ||
                character.Cooldown > 0)
            {
                CircusShowManager.RemoveActorFromShow(character);
                character = null;
                return;
            }
        }
        // An index past the end of the selection or holding null both give the empty look.
        if (CircusShowManager.Instance.SelectedCharsForShow.Count > slotID &&
            CircusShowManager.Instance.SelectedCharsForShow[slotID] != null)
        {
            character = CircusShowManager.Instance.SelectedCharsForShow[slotID];
            spriteChar.spriteName = "Icon_b_" + character.Building.Data.Type;
            labelLevel.text = character.Level.ToString();
            labelHappiness.text = character.Happiness + "%";
            barHappiness.value = character.Happiness * 0.01f;
            containerActive.SetActive(true);
            containerNotActive.SetActive(false);
        }
        else
        {
            character = null;
            containerActive.SetActive(false);
            containerNotActive.SetActive(true);
        }
    }
}
