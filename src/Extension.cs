/*
 * Places one square map plot from its data, then shows its floor, forest, walls, purchase arrows,
 * corner pieces and edge lines according to whether it and its four neighbours are owned.
 * Initialize must run before SetAppearance, because SetAppearance and every helper it calls read
 * Data. SetAppearance sets the walls first and the arrow buttons second, then starts a coroutine
 * that sets the corner pieces after one frame. The corner pieces read which walls are active.
 * Neighbours, WallObjects, ExtensionButtons, EdgeObjects and LineObjects are all indexed 0 to 3 by
 * the same side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Extension : MonoBehaviour
{
    public ExtensionManager.ExtensionData Data { get; set; }

    public GameObject FloorObject;

    public GameObject BuildModeObject;

    public GameObject ForestObject;

    public List<GameObject> WallObjects;

    public List<GameObject> ExtensionButtons;

    public List<GameObject> EdgeObjects;

    public List<GameObject> LineObjects;

    /// <summary>
    /// Reads and writes the enabled flag of the BoxCollider on this GameObject, so a BoxCollider
    /// must be present. Owned plots and plots that cannot be bought get it switched off.
    /// </summary>
    public bool IsEnabled
    {
        get { return GetComponent<BoxCollider>().enabled; }
        set { GetComponent<BoxCollider>().enabled = value; }
    }

    public virtual void Initialize(ExtensionManager.ExtensionData data)
    {
        // Set transform
        transform.position = new Vector3(data.StartPos.x + data.Size.x / 2, -0.01f, data.StartPos.y + data.Size.y / 2);
        gameObject.layer = LayerMask.NameToLayer("Building");

        // The integer Random.Range excludes its upper bound, so the forest gets one of four yaw
        // angles: 0, 90, 180 or 270 degrees.
        ForestObject.transform.eulerAngles = new Vector3(270f, 90f * Random.Range(0, 4), 0f);

        Data = data;
    }

    public virtual void SetAppearance()
    {
        // An owned plot shows its floor and cannot be clicked. An unowned plot next to an owned
        // one shows nothing and can be clicked only if it is purchasable. Any other plot shows the
        // forest only when RuinIndex is 0.
        if (Data.Owned)
        {
            IsEnabled = false;
            FloorObject.SetActive(true);
            ForestObject.SetActive(false);
            transform.SetParent(ExtensionManager.FloorParentForest, true);
        }
        else if (Data.Neighbours.Exists(obj => obj != null && obj.Owned))
        {
            IsEnabled = Data.Purchasable;
            FloorObject.SetActive(false);
            ForestObject.SetActive(false);
            transform.SetParent(ExtensionManager.FloorParentFence, true);
        }
        else
        {
            IsEnabled = false;
            FloorObject.SetActive(false);
            ForestObject.SetActive(Data.RuinIndex == 0);
            transform.SetParent(ExtensionManager.FloorParentFence, true);
        }

        for (int i = 0; i < 4; i++)
        {
            SetWallForPosition(i);
        }

        SetArrowButtons();

        // Edge pieces are set by a coroutine that yields once before running, so they update a
        // frame after the walls and buttons.
        StartCoroutine(SetEdges());
    }

    protected virtual IEnumerator SetEdges()
    {
        yield return null;
        for (int i = 0; i < 4; i++)
        {
            SetEdgeForPosition(i);
        }
    }

    protected virtual void SetWallForPosition(int wallId)
    {
        // The plot with ID 1 never shows walls, arrows or edges, even when owned. On an owned
        // plot, a wall appears on each side whose neighbour is missing or not owned.
        if (Data.Owned && Data.ID != 1)
        {
            ExtensionManager.ExtensionData neighbour = Data.Neighbours[wallId];
            WallObjects[wallId].SetActive((neighbour == null || !neighbour.Owned));
        }
        else
        {
            WallObjects[wallId].SetActive(false);
        }
    }

    protected virtual void SetArrowButtons()
    {
        if (Data.Owned && Data.ID != 1)
        {
            for (int i = 0; i < 4; i++)
            {
                ExtensionManager.ExtensionData neighbour = Data.Neighbours[i];
                // An arrow appears only toward a neighbour that exists, is not owned and is
                // purchasable.
                ExtensionButtons[i].SetActive(neighbour != null && !neighbour.Owned && neighbour.Purchasable);
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                ExtensionButtons[i].SetActive(false);
            }
        }
    }

    protected virtual void SetEdgeForPosition(int edgeID)
    {
        if (Data.Owned && Data.ID != 1)
        {
            // Each edge joins side edgeID to the next side in turn, wrapping from 3 back to 0. For
            // example, edge 3 pairs sides 3 and 0.
            int nextID = (edgeID == 3) ? 0 : edgeID + 1;
            // If both adjoining walls are up, the plot has an outer corner here, so both the
            // corner piece and the line are shown.
            if (WallObjects[edgeID].activeSelf && WallObjects[nextID].activeSelf)
            {
                EdgeObjects[edgeID].SetActive(true);
                LineObjects[edgeID].SetActive(true);
            }
            else
            {
                // This shows only the line when the next neighbour is owned, the edgeID neighbour
                // is not, and the diagonal plot (the next neighbour's edgeID neighbour) is not
                // owned either. This check needs each owned neighbour to have its own four-entry
                // Neighbours list.
                if (Data.Neighbours[nextID] != null && Data.Neighbours[nextID].Owned)
                {
                    if (Data.Neighbours[edgeID] == null || !Data.Neighbours[edgeID].Owned)
                    {
                        if (Data.Neighbours[nextID].Neighbours[edgeID] == null || !Data.Neighbours[nextID].Neighbours[edgeID].Owned)
                        {
                            LineObjects[edgeID].SetActive(true);
                            EdgeObjects[edgeID].SetActive(false);
                            return;
                        }
                    }
                }

                EdgeObjects[edgeID].SetActive(false);
                LineObjects[edgeID].SetActive(false);
            }
        }
        else
        {
            EdgeObjects[edgeID].SetActive(false);
            LineObjects[edgeID].SetActive(false);
        }
    }

    public virtual void Show()
    {
        // Marks the plot owned and shows its floor. Walls, arrows, edges and the parent transform
        // stay as they were until SetAppearance runs again.
        IsEnabled = false;
        FloorObject.SetActive(true);
        ForestObject.SetActive(false);

        Data.Owned = true;
    }

    public virtual void SetBuildMode(bool buildModeActive)
    {
        BuildModeObject.SetActive(buildModeActive);
    }

    public virtual void ShowArrows(bool show)
    {
        // Hiding turns off every arrow. Showing recomputes the arrows from ownership instead of
        // turning them all on.
        if (!show)
        {
            ExtensionButtons.ForEach(b => b.SetActive(false));
        }
        else
        {
            SetArrowButtons();
        }
    }
}
