/*
 * Shows one required performer slot of a circus show: its icon, the level it needs, the owned
 * count and its translated name, with an overlay that can be toggled to show the name and level.
 * Initialize stores the element data that the move-to click later uses. That click pans the camera
 * to a matching building or, if none is found, opens the shop entry for it. Initialize must run
 * before the move-to click.
 */
using System.Collections.Generic;
using System.Linq;

using Characters;
using UnityEngine;

public class GUICircusShowElement : MonoBehaviour
{
    [SerializeField]
    private UILabel labelCount;

    [SerializeField]
    private UILabel labelLevel;

    [SerializeField]
    private UILabel overlayLabelLevel;

    [SerializeField]
    private UILabel overlayLabelName;

    [SerializeField]
    private GameObject overlaySprite;

    [SerializeField]
    private UISprite spriteLevelBackground;

    [SerializeField]
    private UISprite spriteIcon;

    private CircusShowManager.CircusShowElement elementData;

    /// <summary>
    /// Initialize element with circus show element.
    /// </summary>
    /// <param name="circusShowElement">circus show element data</param>
    public void Initialize(CircusShowManager.CircusShowElement circusShowElement)
    {
        this.elementData = circusShowElement;

        // An owned performer is drawn at full opacity with a blue level outline. A missing one is
        // dimmed to half opacity with red styling.
        if (circusShowElement.ProtagonistExistsInAccount == true)
        {
            this.spriteIcon.alpha = 1f;
            this.spriteLevelBackground.spriteName = "Level";
            this.labelLevel.effectColor = new Color32(9, 90, 159, 255);
        }
        else
        {
            this.spriteIcon.alpha = 0.5f;
            this.spriteLevelBackground.spriteName = "LevelRed";
            this.labelLevel.effectColor = new Color32(138, 17, 30, 255);
        }

        // A reused element may still have its overlay open, so toggling once returns it to the
        // icon view.
        if (this.overlaySprite.activeSelf == true)
        {
            this.OnClickSwitchOverlay();
        }

        // The count is 1 or 0 depending on whether the performer is owned, set against the amount
        // needed, for example "0 / 3".
        string countText = (circusShowElement.ProtagonistExistsInAccount ? "1" : "0") + " / " + circusShowElement.AmountNeeded;
        this.labelCount.text = countText;

        this.labelLevel.text = circusShowElement.LevelNeeded.ToString();

        this.overlayLabelLevel.text = TranslationManager.GetTranslation("circusShow_level") + " " + circusShowElement.LevelNeeded.ToString();

        // Every entry is scanned. If several share the building ID, the last name wins, and if
        // none matches the label keeps its previous text.
        foreach (var shopEntry in ShopManager.ShopEntries)
        {
            if (shopEntry.BuildingID == circusShowElement.BuildingID)
            {
                this.overlayLabelName.text = TranslationManager.GetTranslation(shopEntry.Name);
            }
        }

        this.spriteIcon.spriteName = "Icon_b_" + circusShowElement.BuildingID;
    }

    public void OnClickSwitchOverlay()
    {
        this.overlaySprite.SetActive(!this.overlaySprite.activeSelf);
        this.spriteIcon.gameObject.SetActive(!this.overlaySprite.activeSelf);
        this.spriteLevelBackground.gameObject.SetActive(!this.overlaySprite.activeSelf);
        this.labelLevel.gameObject.SetActive(!this.overlaySprite.activeSelf);
    }

    public void OnClickMoveToProtagonist()
    {
        Building currentBuilding = null;
        if(this.elementData != null)
        {
            // A building already linked to the element is used in preference to a search.
            if (this.elementData.BuildingReference != null)
            {
                currentBuilding = this.elementData.BuildingReference;
            }
            else
            { 

                List<CircusShowManager.BuildingWithLevel> existingBuildingsForCircus = new List<CircusShowManager.BuildingWithLevel>();
                foreach (Building building in BuildingManager.Buildings)
                {
                    if (building.Data.Type == this.elementData.BuildingID)
                    {
                        CircusShowManager.BuildingWithLevel newCircusBuilding = new CircusShowManager.BuildingWithLevel
                        {
                            TheBuilding = building,
                            ProtagonistLevel = CircusCharacterManager.GetCharacterLevel(building.Data.ID.Value)
                        };

                        // Only buildings of the required type whose performer is still below the
                        // needed level count as candidates.
                        if (newCircusBuilding.ProtagonistLevel < this.elementData.LevelNeeded)
                        {
                            existingBuildingsForCircus.Add(newCircusBuilding);
                        }
                    }
                }
            
                if(existingBuildingsForCircus.Count > 0)
                {
                    // Sorting by the negated level puts the highest level first. For example,
                    // levels 2, 5 and 3 pick the level 5 building, which is the one closest to the
                    // required level.
                    existingBuildingsForCircus = existingBuildingsForCircus.OrderBy(obj => -obj.ProtagonistLevel).ToList();
                    CircusShowManager.BuildingWithLevel bestBuilding = existingBuildingsForCircus[0];
                    currentBuilding = bestBuilding.TheBuilding;
                }
            }
        }
        

        // If a building was found, the camera centres on its x/z position. Otherwise the first
        // shop entry for the building ID is opened, and if there is none, nothing happens and the
        // window stays open.
        if (currentBuilding != null)
        {
            CameraController.CenterOnPoint(new Vector2(currentBuilding.transform.position.x, currentBuilding.transform.position.z));
            GameManager.CloseOpenWindow();
        }
        else
        {
            var shop = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.elementData.BuildingID);
            if (shop != null)
            {
                GameManager.CloseOpenWindow();
                ShopManager.Initialize(shop);
            }
        }
    }
}
