/*
 * Lays out the advent-calendar doors and shows the rewards of an opened door. Open sizes a grid of
 * doors to the screen and reuses door objects by index. ShowPresentCollectedOverlay opens the
 * matching door and fills an overlay with one item per reward. OnCalendarClickCollect then
 * collects every item and hides the overlay, and when a structure was among the items it requests
 * gifts and closes the calendar. The collect button stays disabled from a collect until the next
 * overlay finishes fading in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUICalendar : GUIBase
{
    [SerializeField]
    GUICalendarDoor doorPrefab;

    [SerializeField]
    List<UITweener> effectTweens;

    [SerializeField]
    BetterGrid gridItemList;

    [SerializeField]
    GameObject prefabItem;

    [SerializeField]
    GameObject presentCollected;

    [SerializeField]
    UITexture textureBackground;

    /// <summary>
    /// Reward items of the current overlay; replaced each time an overlay is built.
    /// </summary>
    List<GUIAdventCalendarItem> allGiftElements = new List<GUIAdventCalendarItem>();

    List<GUICalendarDoor> instantiatedDoors = new List<GUICalendarDoor>();

    public void OnCalendarClickCollect()
    {
        StartCoroutine(CollectCoroutine());
    }

    IEnumerator CollectCoroutine()
    {
        presentCollected.GetComponent<UIButton>().enabled = false;

		bool gotStructure = false;
        foreach (GUIAdventCalendarItem element in allGiftElements)
        {
			// Remembers whether any collected item was the structure entry.
			if (!gotStructure && element.WasStructure) {
				gotStructure = true;
			}
            element.Collect();
        }

        foreach (GUIAdventCalendarItem element in allGiftElements)
        {
            // Unity's overloaded null check turns true once the item's object is destroyed, so
            // this waits until each item is gone.
            while (element != null)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        yield return new WaitForSeconds(2.50f);

        presentCollected.GetComponent<TweenAlpha>().PlayReverse();

        yield return new WaitForSeconds(1f);
        presentCollected.SetActive(false);

		// Only a structure reward triggers the gift request and closes the calendar; otherwise the
		// calendar stays open.
		if (gotStructure) {
			yield return new WaitForSeconds(1f);
			NetworkRequests.GetGifts ();
			Close ();
		}
    }

    public override void Open()
    {
        if (CalendarManager.BackgroundPicture != null)
        {
            textureBackground.mainTexture = CalendarManager.BackgroundPicture;
        }
        textureBackground.transform.localScale = new Vector3(GUIScale.ScaleRatio, GUIScale.ScaleRatio, 1);

        UIPanel panel = NGUITools.GetRoot(UICamera.mainCamera.gameObject).GetComponent<UIPanel>();

        UIRoot root = NGUITools.GetRoot(UICamera.mainCamera.gameObject).GetComponent<UIRoot>();
        // The virtual screen size is the root height times the panel's aspect ratio; for example,
        // a 1920x1080 panel with height 720 gives 1280x720.
        Vector2 screenSize = new Vector2((float)panel.width / (float)panel.height * (float)root.manualHeight, root.manualHeight);

        // Each door cell is one column and one line of that area; for example, 1280x720 split into
        // 4 rows and 6 lines gives 320x120.
        Vector2 standardDoorSize = new Vector2(screenSize.x / CalendarManager.ActualCalendar.Rows, screenSize.y / CalendarManager.ActualCalendar.Lines);

        for (int i = 0; i < CalendarManager.ActualCalendar.Doors.Count; i++)
        {
            CalendarManager.CalendarDoorData door = CalendarManager.ActualCalendar.Doors[i];
            GUICalendarDoor instantiatedDoor = null;
            // Doors are reused by index and created only when the list is shorter than the door
            // count. Extra older doors are left as they are.
            if (instantiatedDoors == null || instantiatedDoors.Count <= i)
            {
                GameObject go = (GameObject)Instantiate(doorPrefab.gameObject, this.transform, false);
                instantiatedDoor = go.GetComponent<GUICalendarDoor>();
                instantiatedDoors.Add(instantiatedDoor);
            }
            else
            {
                instantiatedDoor = instantiatedDoors[i];
            }
            instantiatedDoor.Initialize(door, standardDoorSize, screenSize);
        }

        base.Open();
    }

    public void ShowPresentCollectedOverlay(int doorID, int money, int premium, int experience, List<ProductionManager.Item> itemList, bool hasStructures)
    {
        // Coroutines cannot start on an inactive object, so nothing happens while the calendar is
        // hidden.
        if (gameObject.activeInHierarchy)
        {
            GUICalendarDoor door = instantiatedDoors.Find(obj => obj.Data.ID == doorID);
            if (door != null)
            {
                door.Open();
            }

            StartCoroutine(PresentCollectedCoroutine(money, premium, experience, itemList, hasStructures));
        }
    }

    IEnumerator PresentCollectedCoroutine(int money, int coins, int experience, List<ProductionManager.Item> itemList, bool hasStructures)
    {
        presentCollected.SetActive(true);
        TweenAlpha test = presentCollected.GetComponent<TweenAlpha>();

        foreach (UITweener tweener in effectTweens)
        {
            tweener.PlayForward();
            tweener.ResetToBeginning();
            tweener.PlayForward();
        }

		// Destroys the previous overlay's items before building new ones.
		foreach (GUIAdventCalendarItem element in allGiftElements)
        {
            if (element != null)
            {
                Destroy(element.gameObject);
            }
        }
        allGiftElements.Clear();

        allGiftElements = new List<GUIAdventCalendarItem>();

        // Creates one item per positive reward, in this order: money, premium, experience, each
        // listed item, then the structure entry with amount -1.
        if (money > 0)
        {
            GUIAdventCalendarItem givenMoney = Instantiate(prefabItem).GetComponent<GUIAdventCalendarItem>();
            givenMoney.transform.parent = gridItemList.transform;
            givenMoney.transform.localPosition = Vector3.zero;

            givenMoney.Initialize("upcoin", money, false);
            allGiftElements.Add(givenMoney);

        }

        if (coins > 0)
        {
            GUIAdventCalendarItem givenCoins = Instantiate(prefabItem).GetComponent<GUIAdventCalendarItem>();
            givenCoins.transform.parent = gridItemList.transform;
            givenCoins.transform.localPosition = Vector3.zero;

            givenCoins.Initialize("Diamant", coins,false);
            allGiftElements.Add(givenCoins);
        }

        if (experience > 0)
        {
            GUIAdventCalendarItem givenExp = Instantiate(prefabItem).GetComponent<GUIAdventCalendarItem>();
            givenExp.transform.parent = gridItemList.transform;
            givenExp.transform.localPosition = Vector3.zero;

            givenExp.Initialize("Level", experience,false);
            allGiftElements.Add(givenExp);
        }

        if (itemList != null)
        {
            foreach (var item in itemList)
            {
                GUIAdventCalendarItem givenItem = Instantiate(prefabItem).GetComponent<GUIAdventCalendarItem>();
                givenItem.transform.parent = gridItemList.transform;
                givenItem.transform.localPosition = Vector3.zero;

                givenItem.Initialize("Icon_" + item.ID, item.Amount, false);
                allGiftElements.Add(givenItem);
            }       
        }

        if (hasStructures) {
            GUIAdventCalendarItem givenStructure = Instantiate(prefabItem).GetComponent<GUIAdventCalendarItem>();
            givenStructure.transform.parent = gridItemList.transform;
            givenStructure.transform.localPosition = Vector3.zero;

            givenStructure.Initialize("icon_chest_start", -1,true);
            allGiftElements.Add(givenStructure);
        }

        gridItemList.Resize();

        // Items fade in one after another, 0.1 s apart.
        foreach (var item in allGiftElements)
        {
            item.FadeIn();
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(1f);

        // Re-enables collecting, which CollectCoroutine disabled.
        presentCollected.GetComponent<UIButton>().enabled = true;
    }
}
