/*
 * Positions and sets up one calendar door inside the grid computed by GUICalendar. Initialize
 * hides doors that are already open and sets the clip region from the door's cell position and
 * size code. It marks the current unopened day with a sprite and particles, and enables clicking
 * only up to the current door. Clicking asks CalendarManager for the reward, and Open plays the
 * opening tweens.
 */
using UnityEngine;

public class GUICalendarDoor : MonoBehaviour
{
    [SerializeField]
    UIButton button;

    [SerializeField]
    UILabel labelDay;

    [SerializeField]
    UILabel labelMonth;

    [SerializeField]
    UITweener[] openTweens;

    [SerializeField]
    UIPanel panel;

    [SerializeField]
	ParticleSystem particleActiveDay;

	[SerializeField]
	UISprite spriteActiveDay;

    [SerializeField]
    UITexture texture;

    public CalendarManager.CalendarDoorData Data { get; private set; }

    public void DeactivateDoor()
    {
        gameObject.SetActive(false);
    }

    public void Initialize(CalendarManager.CalendarDoorData data, Vector2 standardDoorSize, Vector2 screenSize)
    {
        Data = data;

        gameObject.SetActive(!data.IsOpen);

        // Multiplies the cell position by the cell size, then shifts it so the screen centre is
        // the origin and the point is the cell centre. For example, cell (1,2) with 320x120 cells
        // on a 1280x720 screen gives (-160,-60).
        Vector2 buttonPosition = new Vector2(data.Position.x * standardDoorSize.x, data.Position.y * standardDoorSize.y);
        Vector2 correctedPosition = new Vector2(buttonPosition.x - screenSize.x / 2 + standardDoorSize.x / 2, buttonPosition.y - screenSize.y / 2 + standardDoorSize.y / 2);
        Vector2 circleCorrectedPosition = standardDoorSize;
        // Size 1 spans two cells across and size 2 spans two cells down. Size 3 adds a full cell
        // of height and half a cell of width. Any other value keeps one cell.
        if (data.Size == 1)
        {
            correctedPosition += new Vector2(standardDoorSize.x / 2, 0);
            circleCorrectedPosition += new Vector2(standardDoorSize.x, 0);
        }
        else if (data.Size == 2)
        {
            correctedPosition += new Vector2(0, standardDoorSize.y / 2);
            circleCorrectedPosition += new Vector2(0, standardDoorSize.y);
        }
        else if (data.Size == 3)
        {
            correctedPosition += new Vector2(standardDoorSize.x / 2, standardDoorSize.y / 2);
            circleCorrectedPosition += new Vector2(standardDoorSize.x / 2, standardDoorSize.y);

        }
        // The clip size is padded by 2 units in each direction.
        panel.baseClipRegion = new Vector4(correctedPosition.x, correctedPosition.y, circleCorrectedPosition.x + 2, circleCorrectedPosition.y + 2);
        labelDay.text = data.Day + ".";
        labelMonth.text = string.IsNullOrEmpty(data.Month) ? string.Empty : TranslationManager.GetTranslation(data.Month);

        if (data.ID == CalendarManager.ActualCalendar.CurrentDoorID && !data.IsOpen)
        {
			spriteActiveDay.gameObject.SetActive(true);
			particleActiveDay.gameObject.SetActive(true);
			var shape = particleActiveDay.shape;
            // The emitter box is converted from UI units with a 0.01 factor and divided by the GUI
            // scale.
            shape.box = new Vector3(circleCorrectedPosition.x * 0.01f / GUIScale.ScaleRatio, circleCorrectedPosition.y * 0.01f / GUIScale.ScaleRatio,0);
            particleActiveDay.EnableEmission(true);
        }
        else
        {
			spriteActiveDay.gameObject.SetActive(false);
			particleActiveDay.gameObject.SetActive(false);
        }
        button.isEnabled = data.ID <= CalendarManager.ActualCalendar.CurrentDoorID;

        if (CalendarManager.ForegroundPicture != null)
        {
            texture.mainTexture = CalendarManager.ForegroundPicture;
        }
        texture.transform.localScale = new Vector3(GUIScale.ScaleRatio, GUIScale.ScaleRatio, 1f);

    }

    public void OnClickOpen()
    {
        if (!CalendarManager.ClicksBlocked)
        {
            CalendarManager.GetReward(Data);
        }
    }

    public void Open()
    {
        particleActiveDay.EnableEmission(false);
        for (int i = 0; i < openTweens.Length; i++)
        {
           openTweens[i].PlayForward();
        }
    }
}
