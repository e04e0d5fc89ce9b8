/*
 * Adapts the base building for decorations, whose Production state shows either a collect display
 * or a refill display based on the decoration's cycle counters. Both displays trigger Action.
 */
using UnityEngine;

public class BuildingDecoration : BuildingMoveable
{
    private UIObjectInfoDisplay refillDisplay;

    public override void DestroyAllPins()
    {
        base.DestroyAllPins();
        if (refillDisplay != null)
            ObjectInfoDisplayManager.DestroyDisplay(refillDisplay);
    }

    /// <summary>
    /// Only the Production state has an effect; all other states are ignored.
    /// </summary>
    public override void ChangeState(BuildingActionState buildingState)
    {
        switch (buildingState)
        {
            case BuildingActionState.Production:
                ChangeAppearance();
                break;
        }
    }

    private void ChangeAppearance()
    {
        // Finds the decoration entry by building ID. The code expects a match, because dec is
        // dereferenced in the non-refillable branch.
        var dec = DecorationManager.Decorations.Find(obj => obj.BuildingID == data.ID);

        if (dec is DecorationManager.RefillableDecoration)
        {
            var dec2 = dec as DecorationManager.RefillableDecoration;
            // A refillable decoration offers collection while cycles remain and the duration has
            // run out. Once Cycles reaches CyclesMax it shows the refill pin instead. Example:
            // Cycles 3 of CyclesMax 3 hides the finished display and shows the refill display.
            SetFinishedDisplay(dec2.Cycles < dec2.CyclesMax && dec2.Duration <= 0);

            SetRefillDisplay(dec2.Cycles >= dec2.CyclesMax);
        }
        else
        {
            SetFinishedDisplay(dec.Duration <= 0 && dec.Cycles < dec.CyclesMax);
        }
    }

    private void SetRefillDisplay(bool setActive)
    {
        if (setActive)
        {
            if (refillDisplay == null)
            {
                refillDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(transform);
                refillDisplay.ChangeButtonEvent(new EventDelegate(Action));
                refillDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1f, false);
            }
        }
        else
        {
            if (refillDisplay != null)
            {
                PlayTween();
                ObjectInfoDisplayManager.DestroyDisplay(refillDisplay);
            }
        }
    }

    /// <summary>
    /// Differs from the base version: the button names Action by string, and the display's
    /// TotallyDisabled flag is set directly instead of calling UpdatePins.
    /// </summary>
    protected override void SetFinishedDisplay(bool setActive)
    {
        if (setActive)
        {
            if (finishedDisplay == null)
            {
                finishedDisplay = ObjectInfoDisplayManager.CreateProductionFinishedDisplay(transform);
                finishedDisplay.ChangeButtonEvent(new EventDelegate(this, "Action"));
                finishedDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1f, false);

                finishedDisplay.TotallyDisabled = !EnablePins;
            }
        }
        else
        {
            if (finishedDisplay != null)
            {
                PlayTween();
                ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
            }
        }
    }
}
