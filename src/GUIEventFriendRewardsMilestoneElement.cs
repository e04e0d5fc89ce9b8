/*
 * Marks one friend reward level on the points bar with its amount and shows either the reached or
 * the not-reached object; reaching counts as points equal to or above the level, e.g. 20 points
 * against level 20.
 */
using UnityEngine;

public class GUIEventFriendRewardsMilestoneElement : MonoBehaviour
{
    [SerializeField]
    private GameObject milestoneReachedObject;

    [SerializeField]
    private GameObject milestoneNotReachedObject;

    [SerializeField]
    private UILabel labelAmount;

    public void Initialize(int milestoneAmount, int playerAmount)
    {
        labelAmount.text = milestoneAmount.ToString();

        var reached = playerAmount >= milestoneAmount;
        milestoneReachedObject.SetActive(reached);
        milestoneNotReachedObject.SetActive(!reached);
    }
}
