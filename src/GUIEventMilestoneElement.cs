/*
 * Marker for one collect event milestone on the overview bar: Initialize shows the milestone
 * amount, toggles the reached and not-reached objects and styles the label, and keeps the event
 * and milestone so OnClickInfo can open the reward info popup for that exact milestone. A
 * milestone counts as reached once AmountCollected is equal to or above its amount.
 */
using UnityEngine;

public class GUIEventMilestoneElement : MonoBehaviour
{
    [SerializeField]
    private GameObject milestoneReachedObject;

    [SerializeField]
    private GameObject milestoneNotReachedObject;

    [SerializeField]
    private UILabel labelAmount;

    [SerializeField]
    private UISprite dividerSprite;

    private EventManager.CollectEvent collectEvent;

    public EventManager.CollectEventMilestone CollectEventMilestone
    {
        get;
        private set;
    }

    public void Initialize(EventManager.CollectEvent collectEvent, EventManager.CollectEventMilestone collectEventMilestone)
    {
        labelAmount.text = collectEventMilestone.Amount.ToString();

        this.collectEvent = collectEvent;
        CollectEventMilestone = collectEventMilestone;

        bool reached = collectEvent.AmountCollected >= collectEventMilestone.Amount;
        milestoneReachedObject.SetActive(reached);
        milestoneNotReachedObject.SetActive(!reached);
        // Reached amounts are red with a fully transparent effect color; unreached ones are white
        // with a 30 percent black effect.
        labelAmount.color = reached ? GameManager.CircusRed : Color.white;
        labelAmount.effectColor = reached ? new Color(0, 0, 0, 0) : new Color(0, 0, 0, 0.3f);
    }

    public void OnClickInfo()
    {
        ((GUIEventCollectRewardInfo)GameManager.GetGUIElement(typeof(GUIEventCollectRewardInfo))).Initialize(collectEvent, CollectEventMilestone);
    }
}
