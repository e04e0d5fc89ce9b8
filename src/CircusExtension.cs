/*
 * Ground tile for one circus extension. Initialize centres the tile on its rectangle and hides
 * edge objects. SetAppearance then picks one of three looks from ownership: owned floor, a
 * purchasable tile next to owned land, or forest. After that it sets the four walls and the corner
 * and edge pieces. Corner flags start from ownership and are cleared by owned neighbours, owned
 * diagonal tiles found through ExtensionManager, and hard-coded overrides for tiles 1, 9 and 17.
 * Walls must be set before edges, because edge pieces read the walls' active state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CircusExtension : Extension
{
    public GameObject[] TopCorner;
    public GameObject[] RightCorner;
    public GameObject[] BottomCorner;
    public GameObject[] LeftCorner;

    public GameObject[] TopEdges;
    public GameObject[] RightEdges;
    public GameObject[] BottomEdges;
    public GameObject[] LeftEdges;
    
    public override void Initialize(ExtensionManager.ExtensionData data)
    {
        // Centre of the rectangle on x/z, just below zero height: StartPos (8,4) with Size (4,4)
        // gives (10, -0.01, 6).
        transform.position = new Vector3(data.StartPos.x + data.Size.x / 2.0f, -0.01f, data.StartPos.y + data.Size.y / 2.0f);
        gameObject.layer = LayerMask.NameToLayer("Building");

        foreach (var item in EdgeObjects)
        {
            item.SetActive(false);
        }

        Data = data;
        // The int range 0–3 yields a rotation of 0, 90, 180 or 270 degrees.
        ForestObject.transform.Rotate(new Vector3(0, UnityEngine.Random.Range(0, 4) * 90, 0));
    }

    public override void SetAppearance()
    {
        ForestObject.SetActive(false);

        if (Data.Owned)
        {
            IsEnabled = false;
            FloorObject.SetActive(true);
            ForestObject.SetActive(false);
            transform.SetParent(ExtensionManager.FloorParentFence, true);
        }
        else if (Data.Neighbours.Exists(obj => obj != null && obj.Owned))
        {
            // An unowned tile next to owned land is interactive only when it is purchasable.
            IsEnabled = Data.Purchasable;
            FloorObject.SetActive(false);
            ForestObject.SetActive(false);
            transform.SetParent(ExtensionManager.FloorParentFence, true);
        }
        else
        {
            IsEnabled = false;
            FloorObject.SetActive(false);
            // Forest shows only when RuinIndex is zero.
            ForestObject.SetActive(Data.RuinIndex == 0);
            transform.SetParent(ExtensionManager.FloorParentForest, true);
        }

        // Walls come first because SetEdgeForPosition reads WallObjects' activeSelf.
        for (int i = 0; i < 4; i++)
        {
            SetWallForPosition(i);
        }

        SetEdgeForPosition();
    }

    protected override IEnumerator SetEdges()
    {
        // Waits one frame, then calls the per-side overload for each of the four sides.
        yield return null;

        for (int i = 0; i < 4; i++)
        {
            SetEdgeForPosition(i);
        }
    }

    protected override void SetWallForPosition(int wallId)
    {
        // Tile 1 never gets walls or buttons. On other owned tiles, a wall stands where the
        // neighbour is missing or unowned, and a buy button appears only toward an existing,
        // unowned, purchasable neighbour.
        if (Data.Owned && Data.ID != 1)
        {
            var neighbour = Data.Neighbours[wallId];

            WallObjects[wallId].SetActive((neighbour == null || !neighbour.Owned));
            ExtensionButtons[wallId].SetActive(neighbour != null && !neighbour.Owned && neighbour.Purchasable);
        }
        else
        {
            WallObjects[wallId].SetActive(false);
            ExtensionButtons[wallId].SetActive(false);
        }
    }

    protected void SetEdgeForPosition()
    {
        bool tl, tr, rt, rb, bl, br, lt, lb;

        // Flags can only be cleared below, so an unowned tile ends with every corner hidden.
        tl = tr = rt = rb = bl = br = lt = lb = Data.Owned;

        TopEdges[0].SetActive(false);
        RightEdges[0].SetActive(false);
        BottomEdges[0].SetActive(false);
        LeftEdges[0].SetActive(false);

        // Neighbour 3 drives the TopCorner flags, 2 the RightCorner, 1 the BottomCorner and 0 the
        // LeftCorner.
        var left = Data.Neighbours[3];
        var top = Data.Neighbours[2];
        var right = Data.Neighbours[1];
        var bottom = Data.Neighbours[0];

        if (left != null)
        {
            // An owned neighbour, or tile 1, removes both corners on that side.
            if (left.Owned || Data.ID == 1)
            {
                tl = false;
                tr = false;
            }
            else
            {
                // Diagonal tiles sit 4 units away on both x and z. An owned diagonal tile clears
                // the matching corner.
                var extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(-4, 0, 4));
                if (extendion != null)
                {
                    tl &= !extendion.Data.Owned;
                }

                extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(4, 0, 4));
                if (extendion != null)
                {
                    tr &= !extendion.Data.Owned;
                }
            }
        }

        if (top != null)
        {
            if (top.Owned || Data.ID == 1)
            {
                rt = false;
                rb = false;
            }
            else
            {
                var extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(4, 0, 4));
                if (extendion != null)
                {
                    rt &= !extendion.Data.Owned;
                }

                extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(4, 0, -4));
                if (extendion != null)
                {
                    rb &= !extendion.Data.Owned;
                }
            }
        }

        if (right != null)
        {
            if (right.Owned || Data.ID == 1)
            {
                bl = false;
                br = false;
            }
            else
            {
                var extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(4, 0, -4));
                if (extendion != null)
                {
                    bl &= !extendion.Data.Owned;
                }

                extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(-4, 0, -4));
                if (extendion != null)
                {
                    br &= !extendion.Data.Owned;
                }
            }
        }

        if (bottom != null)
        {
            if (bottom.Owned || Data.ID == 1)
            {
                lt = false;
                lb = false;
            }
            else
            {
                var extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(-4, 0, -4));
                if (extendion != null)
                {
                    lt &= !extendion.Data.Owned;
                }

                extendion = ExtensionManager.Extensions.Find(e => e.transform.position == transform.position + new Vector3(-4, 0, 4));
                if (extendion != null)
                {
                    lb &= !extendion.Data.Owned;
                }
            }
        }

        // Per-tile overrides for ids 1, 9 and 17 replace the computed flags.
        if (Data.ID == 1)
        {
            tl = tr = rt = rb = bl = br = lt = lb = false;
        }
        else if (Data.ID == 9)
        {
            br = lt = false;
        }
        else if (Data.ID == 17)
        {
            // Hiding wall 0 would hide LeftEdges below, but the final check for tile 17 forces it
            // back on.
            WallObjects[0].SetActive(false);
            lt = lb = false;
        }

        TopCorner[0].SetActive(tl);
        TopCorner[1].SetActive(tr);
        RightCorner[0].SetActive(rt);
        RightCorner[1].SetActive(rb);
        BottomCorner[0].SetActive(bl);
        BottomCorner[1].SetActive(br);
        LeftCorner[0].SetActive(lt);
        LeftCorner[1].SetActive(lb);

        // An edge piece shows on a side when that side's first corner is hidden and the paired
        // wall is visible, read from the states just set.
        TopEdges[0].SetActive(!TopCorner[0].activeSelf && WallObjects[3].activeSelf);
        RightEdges[0].SetActive(!RightCorner[0].activeSelf && WallObjects[2].activeSelf);
        BottomEdges[0].SetActive(!BottomCorner[0].activeSelf && WallObjects[1].activeSelf);
        LeftEdges[0].SetActive(!LeftCorner[0].activeSelf && WallObjects[0].activeSelf);

        if (Data.ID == 17)
        {
            LeftEdges[0].SetActive(true);
        }
    }

    public override void Show()
    {
        IsEnabled = false;
        FloorObject.SetActive(true);
        ForestObject.SetActive(false);
        // Marks the tile owned and shows its floor; walls and edges are not recomputed here.
        Data.Owned = true;
    }

    public override void SetBuildMode(bool buildModeActive)
    {
        // The build-mode overlay appears only on owned tiles.
        BuildModeObject.SetActive(buildModeActive && Data.Owned);
    }
}
