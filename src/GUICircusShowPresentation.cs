/*
 * List entry for one circus show. Initialize sets the heading and the star icons from the show
 * data, and a click asks the GUICircusShow window to show the details for that show's ID.
 */
using UnityEngine;

public class GUICircusShowPresentation : MonoBehaviour
{
    [UnityEngine.SerializeField]
    private UILabel labelHead;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed.")]
    public UIImageButton Button;

    [UnityEngine.SerializeField]
    private UISprite[] spriteStars;

    private CircusShowManager.CircusShow showData;

    /// <summary>
    /// Getter for id
    /// </summary>
    public int ID
    {
        get
        {
            // Returns -1 until Initialize has supplied show data.
            return this.showData != null ? this.showData.ID : -1;
        }
    }

    /// <summary>
    /// Initialize presentation with given data.
    /// </summary>
    /// <param name="theShow">show data</param>
    /// <param name="listIndex">index in list</param>
    public void Initialize(CircusShowManager.CircusShow theShow, int listIndex)
    {
        this.showData = theShow;

        // The heading uses listIndex as given, so an index of 2 reads as the translated prefix
        // followed by " #2".
        this.labelHead.text = TranslationManager.GetTranslation("circusShow_showNumber") + " #" + listIndex;

        foreach (var sprite in this.spriteStars)
        {
            // Every star gets the same sprite: filled when the show is unlocked, empty otherwise.
            if (theShow.Unlocked == true)
            {
                sprite.spriteName = "icon_level";
            }
            else
            {
                sprite.spriteName = "icon_star_empty";
            }
        }
    }

    public void OnClickOpen()
    {
        (GameManager.GetGUIElement(typeof(GUICircusShow)) as GUICircusShow).ShowInfo(this.showData.ID);
    }
}
