using UnityEngine;

public class GUIFinishAllVisits : GUIBase
{
    [SerializeField]
    private UILabel labelCost;

    public override void Open()
    {
        base.Open();
        // The cost label is filled after base.Open so it reflects the current cost each time the
        // window is shown.
        this.labelCost.text = RelationsManager.FinishAllVisitsCost.ToString();
    }

    // Called by the OK Button to finish the visit
    public void OnClickConfirm()
    {
        RelationsManager.FinishAllVisitsRequest();
        this.Close();
    }
}
