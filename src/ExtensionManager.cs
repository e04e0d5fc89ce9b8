using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the land plots (extensions) of the park: builds them from the server's configuration,
/// answers which ground belongs to the park, and runs the buy-a-plot flow (price, menu, purchase).
/// Grid coordinates equal world x and z, so a plot covers world x from StartPos.x to EndPos.x and
/// world z from StartPos.y to EndPos.y, end exclusive.
/// </summary>
public class ExtensionManager : MonoBehaviour
{
    /// <summary>
    /// One plot as the server describes it. Neighbours are filled in by the manager and indexed by
    /// side: 0 is -x, 1 is -z, 2 is +x and 3 is +z, each side followed by the next one clockwise;
    /// a side without a plot holds null.
    /// </summary>
    [Serializable]
    public class ExtensionData
    {
        public int ID;
        public Vector2 StartPos;
        public Vector2 Size;
        public bool Owned;
        public bool Purchasable;
        public int RuinIndex;
        public List<ExtensionData> Neighbours = new List<ExtensionData> { null, null, null, null };

        public Vector2 EndPos
        {
            get { return StartPos + Size; }
        }

        public bool HasOwnedNeighbour
        {
            get { return Neighbours.Exists(obj => obj != null && obj.Owned); }
        }

        public bool Contains(float x, float y)
        {
            return x >= StartPos.x && x < EndPos.x && y >= StartPos.y && y < EndPos.y;
        }
    }

    private static ExtensionManager instance;

    [SerializeField]
    private Extension extensionPrefab;

    [SerializeField]
    private Transform floorParentFence;

    [SerializeField]
    private Transform floorParentForest;

    [SerializeField]
    private AudioClip buySound;

    [SerializeField]
    private GameObject buyParticle;

    private Extension selectedExtension;

    private bool buildModeActive;

    public static List<Extension> Extensions { get; private set; } = new List<Extension>();

    /// <summary>
    /// Parent of the plots that are owned or can be bought.
    /// </summary>
    public static Transform FloorParentFence
    {
        get { return instance.floorParentFence; }
    }

    /// <summary>
    /// Parent of the plots that are still forest.
    /// </summary>
    public static Transform FloorParentForest
    {
        get { return instance.floorParentForest; }
    }

    private void Awake()
    {
        instance = this;
        Extensions = new List<Extension>();
    }

    /// <summary>
    /// Takes the plots of the park on show (the player's own or a visited friend's): plots not yet
    /// shown are created, known ones take the new data, plots missing from the list are removed.
    /// Then the neighbours are linked, every plot redraws and the buildings check whether they
    /// stand on shown land.
    /// </summary>
    public static void SetValues(List<ExtensionData> extensionData)
    {
        if (instance == null || extensionData == null)
            return;

        foreach (Extension extension in Extensions.FindAll(obj => !extensionData.Exists(data => data.ID == obj.Data.ID)))
        {
            Extensions.Remove(extension);
            Destroy(extension.gameObject);
        }

        foreach (ExtensionData data in extensionData)
        {
            Extension extension = Extensions.Find(obj => obj.Data.ID == data.ID);
            if (extension == null)
            {
                extension = Instantiate(instance.extensionPrefab.gameObject, instance.floorParentFence).GetComponent<Extension>();
                extension.name = "Extension_" + data.ID;
                Extensions.Add(extension);
            }
            extension.Initialize(data);
        }

        LinkNeighbours(extensionData);

        Extensions.ForEach(obj => obj.SetAppearance());
        Extensions.ForEach(obj => obj.SetBuildMode(instance.buildModeActive));

        UpdateBuildings();
    }

    /// <summary>
    /// Each side takes the plot whose opposite edge lies on it and that overlaps it along that
    /// edge.
    /// </summary>
    private static void LinkNeighbours(List<ExtensionData> extensionData)
    {
        foreach (ExtensionData data in extensionData)
        {
            data.Neighbours = new List<ExtensionData>
            {
                extensionData.Find(obj => obj.EndPos.x == data.StartPos.x && obj.StartPos.y < data.EndPos.y && obj.EndPos.y > data.StartPos.y),
                extensionData.Find(obj => obj.EndPos.y == data.StartPos.y && obj.StartPos.x < data.EndPos.x && obj.EndPos.x > data.StartPos.x),
                extensionData.Find(obj => obj.StartPos.x == data.EndPos.x && obj.StartPos.y < data.EndPos.y && obj.EndPos.y > data.StartPos.y),
                extensionData.Find(obj => obj.StartPos.y == data.EndPos.y && obj.StartPos.x < data.EndPos.x && obj.EndPos.x > data.StartPos.x)
            };
        }
    }

    /// <summary>
    /// Obstacles show only on owned land or land next to it, so they are told when that changes.
    /// </summary>
    private static void UpdateBuildings()
    {
        if (BuildingManager.Buildings == null)
            return;

        BuildingManager.Buildings.ForEach(obj => obj.ChangeState(Building.BuildingActionState.Extend));
    }

    /// <summary>
    /// True when the world position lies on any plot.
    /// </summary>
    public static bool IsInArea(Vector3 position)
    {
        return Extensions.Exists(obj => obj.Data != null && obj.Data.Contains(position.x, position.z));
    }

    /// <summary>
    /// True when the world position lies on a plot the park owns.
    /// </summary>
    public static bool IsInOwnArea(Vector3 position)
    {
        return Extensions.Exists(obj => obj.Data != null && obj.Data.Owned && obj.Data.Contains(position.x, position.z));
    }

    /// <summary>
    /// A click on a plot that is not owned: remembers the plot and asks the server for the price
    /// of the next plot; the menu opens with the answer. Plots of a visited friend are not for
    /// sale.
    /// </summary>
    public static void InitializeExtensionMenuRequest(Extension extension)
    {
        if (extension == null || extension.Data == null || extension.Data.Owned || GameManager.ActualVisitedFriendID.HasValue)
            return;

        instance.selectedExtension = extension;
        NetworkRequests.GetExtensionPrice();
    }

    /// <summary>
    /// The server's price for the next plot: the tools it takes, money and diamonds. Opens the
    /// buy menu for the selected plot.
    /// </summary>
    public static void InitializeExtensionMenuCallback(List<ProductionManager.Item> toolCost, int moneyCost, int coinCost)
    {
        if (instance.selectedExtension == null)
            return;

        GameManager.OpenExtensionMenu();
        GameManager.GetGUIElement<GUIExtensionMenu>().Initialize(toolCost ?? new List<ProductionManager.Item>(), moneyCost, coinCost);
    }

    /// <summary>
    /// Asks the server to sell the selected plot. Affordability is the server's to judge: when
    /// tools or money are missing it answers with a diamond price, offered through the
    /// produce-with-premium window (PremiumProductionType.Extension).
    /// </summary>
    public static void BuyAreaRequest()
    {
        if (instance.selectedExtension == null)
            return;

        NetworkRequests.BuyExtension(instance.selectedExtension.Data.ID);
    }

    /// <summary>
    /// The server sold the plot: it turns into owned floor, every plot redraws its walls and
    /// arrows, and the buildings check whether they now stand on shown land.
    /// </summary>
    public static void BuyAreaCallback(int extensionID)
    {
        Extension extension = Extensions.Find(obj => obj.Data.ID == extensionID);
        if (extension == null)
            return;

        extension.Show();
        Extensions.ForEach(obj => obj.SetAppearance());
        Extensions.ForEach(obj => obj.SetBuildMode(instance.buildModeActive));

        if (instance.buySound != null)
            AudioManager.PlaySound(instance.buySound);

        if (instance.buyParticle != null)
            Destroy(Instantiate(instance.buyParticle, extension.transform.position, instance.buyParticle.transform.rotation), 5f);

        if (instance.selectedExtension == extension)
            instance.selectedExtension = null;

        UpdateBuildings();
    }

    /// <summary>
    /// In build mode the owned plots show their build grid.
    /// </summary>
    public static void SetBuildMode(bool buildModeActive)
    {
        instance.buildModeActive = buildModeActive;
        Extensions.ForEach(obj => obj.SetBuildMode(buildModeActive));
    }

    /// <summary>
    /// Hidden, no plot takes clicks or shows its buy arrows (e.g. during a tutorial); shown, every
    /// plot takes back the state its data gives it.
    /// </summary>
    public static void ShowExtensions(bool show)
    {
        if (show)
        {
            Extensions.ForEach(obj => obj.SetAppearance());
        }
        else
        {
            Extensions.ForEach(obj =>
            {
                obj.IsEnabled = false;
                obj.ShowArrows(false);
            });
        }
    }
}
