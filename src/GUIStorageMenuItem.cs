/*
 * One grid cell that shows either an item's icon, amount and name, or an empty placeholder; the
 * trash click opens the item convert window for the cell's item.
 */
using UnityEngine;


public class GUIStorageMenuItem : MonoBehaviour
{
    public UIWidget DisplayEmpty;
    public UISprite Icon;
    public UILabel Text;
    public UILabel LblItemName;
    private ProductionManager.Item data;

    public void Initialize(ProductionManager.Item item)
    {
        data = item;
        Icon.gameObject.SetActive(true);
        Text.gameObject.SetActive(true);
        DisplayEmpty.gameObject.SetActive(false);
        LblItemName.text = TranslationManager.GetTranslation(item.Name);
        Icon.spriteName = "Icon_" + data.ID;
        Text.text = data.Amount.ToString();
        // The name label is turned on only for filled cells; Awake turns it off, so empty cells
        // show no name.
        LblItemName.enabled = true;
    }

    /// <summary>
    /// For an empty cell data was never set and is passed on as null.
    /// </summary>
    public void OnClickTrash()
    {
        ((GUIItemConvert)GameManager.GetGUIElement(typeof(GUIItemConvert))).Initialize(data);
    }

    public void InitializeEmptyField()
    {
        Icon.gameObject.SetActive(false);
        Text.gameObject.SetActive(false);
        // The name label stays off here from Awake.
        DisplayEmpty.gameObject.SetActive(true);
    }

    private void Awake()
    {
        LblItemName.enabled = false;
    }
}
