/*
 * Shows a reward popup that lists money, experience and item rewards as rows cloned from one
 * prefab into a grid inside a scroll view. Initialize opens the window, adds a row for each
 * positive currency reward and one row per item, asks the grid to lay the rows out, and resets the
 * scroll position one frame later. The itemDisplays list links Initialize and Close, which
 * destroys every row it holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIFinishAllVisitsReward : GUIBase
{
    [SerializeField]
    private GUIItemCount itemDisplayPrefab;
    [SerializeField]
    private UIGrid table;
    [SerializeField]
    private UIScrollView scrollView;

    /// <summary>
    /// Holds every row Initialize creates, so Close can destroy them.
    /// </summary>
    private List<GUIItemCount> itemDisplays = new List<GUIItemCount>();

    public void Initialize(int moneyReward, int experienceReward, List<ProductionManager.Item> itemRewards)
    {
        this.Open();

        // A zero or negative amount adds no row; for example, moneyReward 0 goes straight to the
        // experience check.
        if (moneyReward > 0)
        {
            GUIItemCount moneyItem = GameObject.Instantiate(this.itemDisplayPrefab.gameObject).GetComponent<GUIItemCount>();
            moneyItem.Initialize("upcoin", moneyReward.ToString() + " " + TranslationManager.GetTranslation("money"), string.Empty, string.Empty);
            // Assigning transform.parent keeps the clone's world scale, so local scale is reset to
            // one to match the grid's own scale.
            moneyItem.transform.parent = this.table.transform;
            moneyItem.transform.localScale = Vector3.one;

            this.itemDisplays.Add(moneyItem);
        }

        if (experienceReward > 0)
        {
            GUIItemCount expItem = GameObject.Instantiate(this.itemDisplayPrefab.gameObject).GetComponent<GUIItemCount>();
            expItem.Initialize("Level", experienceReward.ToString() + " " + TranslationManager.GetTranslation("experience"), string.Empty, string.Empty);
            expItem.transform.parent = this.table.transform;
            expItem.transform.localScale = Vector3.one;

            this.itemDisplays.Add(expItem);
        }

        // A null item list adds no item rows. An empty list does the same.
        if (itemRewards != null)
            foreach (ProductionManager.Item item in itemRewards)
            {
                GUIItemCount itemDisplay = GameObject.Instantiate(this.itemDisplayPrefab.gameObject).GetComponent<GUIItemCount>();
                // For item ID 5 with amount 3, the row gets sprite "Icon_5" and the label "3"
                // followed by the translated item name.
                itemDisplay.Initialize("Icon_" + item.ID, item.Amount.ToString() + " " + TranslationManager.GetTranslation(ProductionManager.GetItemName(item.ID)), string.Empty, string.Empty);
                itemDisplay.transform.parent = this.table.transform;
                itemDisplay.transform.localScale = Vector3.one;

                this.itemDisplays.Add(itemDisplay);
            }

        // Tells the grid to lay out the rows that were just added.
        this.table.repositionNow = true;

        this.StartCoroutine(this.ResetScrollviewCoroutine());
    }

    public override void Close()
    {
        // Destroys every row this window created and empties the list, so a later Initialize
        // starts from no rows.
        this.itemDisplays.ForEach(obj => GameObject.Destroy(obj.gameObject));
        this.itemDisplays.Clear();

        base.Close();
    }

    private IEnumerator ResetScrollviewCoroutine()
    {
        // Waiting one frame lets the grid apply repositionNow before the scroll view resets its
        // position against the new content.
        yield return null;
        this.scrollView.ResetPosition();
    }
}
