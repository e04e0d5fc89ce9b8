/*
 * Shows progress toward the confetti fountain reward and lets the player collect it once enough
 * confetti has been gathered. Initialize opens the window, which closes the action bar and hides
 * the HUDs, then turns on the fountain camera. Close turns the camera off and closes the game's
 * open window. Collecting closes first and then sends the treasure-chest request.
 */
using UnityEngine;

public class GUIConfettiFountain : GUIBase {

    [SerializeField]
    private UISprite spriteReward;

    [SerializeField]
    private UILabel labelReward;

    [SerializeField]
    private UIProgressBar progressBar;

    [SerializeField]
    private UILabel labelProgressBar;

    [SerializeField]
    private UIButton buttonCollect;

    public override void Close()
    {
        base.Close();
        BuildingConfettiFountain.Instance.FountainCamera.SetActive(false);
        GameManager.CloseOpenWindow();
    }

    public void Initialize()
    {
        Open();
        BuildingConfettiFountain.Instance.FountainCamera.SetActive(true);

        // These placeholders remain if no reward field is positive, or if the item or building
        // lookup below finds nothing.
        spriteReward.spriteName = "Icon_X";
        labelReward.text = string.Empty;

        // The shown value is capped at the requirement: with 12 confetti of 10 needed, the label
        // reads 10 / 10 and the bar fills to 1.0. Because currentValue is a float, the division is
        // not integer division.
        float currentValue = ConfettiManager.Instance.ConfettiHave > ConfettiManager.Instance.ConfettiNeed ? ConfettiManager.Instance.ConfettiNeed : ConfettiManager.Instance.ConfettiHave;
        progressBar.value = currentValue / ConfettiManager.Instance.ConfettiNeed;
        labelProgressBar.text = currentValue + " / " + ConfettiManager.Instance.ConfettiNeed + " " + TranslationManager.GetTranslation("confetti");

        if (ConfettiManager.Instance.ConfettiHave >= ConfettiManager.Instance.ConfettiNeed)
        {
            buttonCollect.isEnabled = true;        
        }
        else
        {
            buttonCollect.isEnabled = false;          
        }

        // Only the first positive reward is shown, checked in the order money, premium,
        // experience, item, building.
        if (ConfettiManager.Instance.RewardMoney > 0)
        {
            spriteReward.spriteName = "upcoin";
            labelReward.text = ConfettiManager.Instance.RewardMoney.ToString();
        }
        else if (ConfettiManager.Instance.RewardPremium > 0)
        {
            spriteReward.spriteName = "Diamant";
            labelReward.text = ConfettiManager.Instance.RewardPremium.ToString();
        }
        else if (ConfettiManager.Instance.RewardExperience > 0)
        {
            spriteReward.spriteName = "Level";
            labelReward.text = ConfettiManager.Instance.RewardExperience.ToString();
        }
        else if (ConfettiManager.Instance.RewardIemId > 0)
        {
            ProductionManager.Item item = ProductionManager.Items.Find(obj => obj.ID == ConfettiManager.Instance.RewardIemId);
            if (item != null)
            {
                spriteReward.spriteName = "Icon_" + ConfettiManager.Instance.RewardIemId;
                labelReward.text = TranslationManager.GetTranslation(item.Name);
            }
        }
        else if (ConfettiManager.Instance.RewardBuildingId > 0)
        {
            // A building reward is shown only if a shop entry has that building id and an ID
            // starting with "b_".
            ShopManager.ShopEntry entry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == ConfettiManager.Instance.RewardBuildingId && obj.ID.StartsWith("b_"));
            if (entry != null)
            {
                spriteReward.spriteName = "Icon_b_" + ConfettiManager.Instance.RewardBuildingId;
                labelReward.text = TranslationManager.GetTranslation(entry.Name);
            }
        }
    }

    public override void Open()
    {
        base.Open();
        GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
        GameManager.HideHUDs(true, true, true);
    }

    public void OnClickCollect()
    {
        Close();
        NetworkRequests.OpenTreasureChest();
    }
}
