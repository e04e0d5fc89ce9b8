/*
 * After the base grid layout, shifts the grid so its children are centred on CenterPosition.
 * Inactive children count unless hideInactive is set.
 */
using UnityEngine;
public class UIGridCenter : UIGrid {
    public Vector3 CenterPosition = new Vector3(0, 0);

    [ContextMenu("Execute")]
    public override void Reposition() {
        base.Reposition();

        int children = 0;
        for (int i = 0; i < this.transform.childCount; ++i) {
            Transform t = this.transform.GetChild(i);
            if (!NGUITools.GetActive(t.gameObject) && this.hideInactive)
                continue;

            ++children;
        }

        // Half a cell times (children - 1) is half the span from the first cell to the last; 3
        // children 100 wide shift x by -100.
        float delta = arrangement == UIGrid.Arrangement.Horizontal ? cellWidth/2 : cellHeight/2;

        if (arrangement == UIGrid.Arrangement.Horizontal) {
            this.transform.localPosition = CenterPosition - new Vector3((children - 1) * delta, 0);
        } else {
            // Vertical grids are shifted up by the same amount.
            this.transform.localPosition = CenterPosition + new Vector3(0, (children - 1) * delta);
        }
    }
}
