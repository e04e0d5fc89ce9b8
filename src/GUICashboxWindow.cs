/*
 * Opens the cash desk window and fills it from UpgradeManager's desk values, then passes collect
 * and upgrade clicks on and closes itself each time. The building sprite is read from
 * BuildingCashBox.Instance, so the building must have awakened before Initialize runs.
 */
using Circus.Dialogs;
using UnityEngine;

public class GUICashboxWindow : GUIBase
{
    [UnityEngine.SerializeField]
    private UISimpleBar barCapacity;

    [UnityEngine.SerializeField]
    private UISprite cashDeskSprite;

    [UnityEngine.SerializeField]
    private UIImageButton buttonCollect;

    [UnityEngine.SerializeField]
    private UIImageButton buttonUpgrade;

    /// <summary>
    /// Initialize window here
    /// </summary>
    public void Initialize()
    {
        this.Open();

        // The intro dialog is shown once per player ID. The key is written before the dialog is
        // shown, so the dialog will not repeat however it is dismissed.
        if (PlayerPrefs.HasKey("dialog_cashdesk_" + GameManager.Player.ID) == false)
        {
            PlayerPrefs.SetInt("dialog_cashdesk_" + GameManager.Player.ID, 1);
            Dialog dialog = new Dialog()
            {
                DialogType = Dialog.DialogTypes.SmallLeftMonkey,
                TransKeyMain = "dialog_cashdesk",
                DialogMode = Dialog.InteractionMode.TapToContinue
            };

            DialogManager.ShowDialog(dialog, false);
        }

        this.cashDeskSprite.spriteName = "icon_building_cash_box_lv" + BuildingCashBox.Instance.ExpansionLevel;

        this.barCapacity.gameObject.SetActive(true);
        // The bar sits at x 77 when the upgrade button will also be shown and at x 89 otherwise,
        // keeping its y and z.
        this.barCapacity.gameObject.transform.localPosition = new Vector3(UpgradeManager.CashDeskNextUpgrade != null ? 77 : 89, this.barCapacity.gameObject.transform.localPosition.y, this.barCapacity.gameObject.transform.localPosition.z);
        // Missing desk values fall back to zero, so the bar shows 0 of 0 and the collect button is
        // disabled.
        this.barCapacity.MaxValue = UpgradeManager.CashDeskCapacity != null ? UpgradeManager.CashDeskCapacity.Value : 0;
        this.barCapacity.CurrentValue = UpgradeManager.CashDeskCurrentAmount != null ? UpgradeManager.CashDeskCurrentAmount.Value : 0;
        this.buttonCollect.isEnabled = UpgradeManager.CashDeskCurrentAmount != null && UpgradeManager.CashDeskCurrentAmount.Value > 0;
        this.buttonUpgrade.gameObject.SetActive(UpgradeManager.CashDeskNextUpgrade != null);
    }

    public void OnClickCollect()
    {
        // Collecting only sends the request, and the window closes without waiting for a result.
        UpgradeManager.CashDeskCollectRequest();
        this.Close();
    }

    public void OnClickUpgrade()
    {
        GameManager.GetGUIElement<GUICashDeskUpgradeMenu>().Initialize();
        this.Close();
    }
}
