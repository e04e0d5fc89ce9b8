/*
 * Fills the shared GUIBottom table with relation rows for one of four tabs: friends, ignored
 * players, received invites and sent invites. Each Show method points GUIBottom at a scroll view,
 * destroys the previous rows, marks its tab overlay, adds one row per player plus any extra add
 * rows, and sets the header. Rows are made by GUIBottom.AddElementsToTable and tracked in
 * relationsElements, so they can be destroyed on the next Show call or on Close.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Object = UnityEngine.Object;

public class GUIRelations : GUIBase
{
    /// <summary>
    /// Prefab handed to GUIBottom for every row.
    /// </summary>
    public GUIRelationsElement RelationsElementPrefab;
    /// <summary>
    /// One overlay per tab, indexed as the Show methods use them: 0 friends, 1 ignores, 2 received
    /// invites, 3 sent invites.
    /// </summary>
    public List<UISprite> TabActiveOverlays;

    [SerializeField]
    private UILabel labelOpenFriendInvites;
    [SerializeField]
    private UILabel labelFinishAllVisitsCost;
    private readonly List<GUIRelationsElement> relationsElements = new List<GUIRelationsElement>();

    public List<GUIRelationsElement> RelationsElements
    {
        get
        {
            return relationsElements;
        }
    }

    public void Initialize()
    {
        labelOpenFriendInvites.text = RelationsManager.OpenFriendInvites.ToString();
        // The invite counter label is hidden when the count is zero.
        labelOpenFriendInvites.gameObject.SetActive(RelationsManager.OpenFriendInvites > 0);
        labelFinishAllVisitsCost.text = RelationsManager.FinishAllVisitsCost.ToString();

        ShowFriends();
    }

    public void ShowFriends()
    {
        // Only the friends view closes the shop first and uses scroll view 1; the other views use
        // 0.
        GameManager.GetGUIElement<GUIShop>().Close();
        var guiBottom = (GUIBottom)GameManager.GetGUIElement(typeof(GUIBottom));
        guiBottom.ChangeScrollView(1);
        DestroyElements();
        DeactivateAllTabOverlays();
        TabActiveOverlays[0].gameObject.SetActive(true);
        InstantiateElements(GUIRelationsElement.RelationsElementMode.Friend, RelationsManager.PlayersFriend);

        // One AddFriend row per free slot: with 5 slots and 3 friends two rows are added, then a
        // single AddSlot row; if friends fill or exceed the slots, no AddFriend row is added.
        for (int i = 0; i < RelationsManager.Slots - RelationsManager.PlayersFriend.Count; i++)
        {
            InstantiateElements(GUIRelationsElement.RelationsElementMode.AddFriend);
        }

        InstantiateElements(GUIRelationsElement.RelationsElementMode.AddSlot);
        guiBottom.ChangeHeader(TranslationManager.GetTranslation("relations_head"));
    }

    public void ShowIgnores()
    {
        var guiBottom = (GUIBottom)GameManager.GetGUIElement(typeof(GUIBottom));
        guiBottom.ChangeScrollView(0);
        DestroyElements();
        DeactivateAllTabOverlays();
        TabActiveOverlays[1].gameObject.SetActive(true);
        InstantiateElements(GUIRelationsElement.RelationsElementMode.Ignore, RelationsManager.PlayersBlock);
        InstantiateElements(GUIRelationsElement.RelationsElementMode.AddIgnore);
        guiBottom.ChangeHeader(TranslationManager.GetTranslation("relations_headIgnores"));
    }

    public void ShowPlayersInvite()
    {
        var guiBottom = (GUIBottom)GameManager.GetGUIElement(typeof(GUIBottom));
        guiBottom.ChangeScrollView(0);
        DestroyElements();
        DeactivateAllTabOverlays();
        TabActiveOverlays[2].gameObject.SetActive(true);
        InstantiateElements(GUIRelationsElement.RelationsElementMode.Invite, RelationsManager.PlayersInvite);
        guiBottom.ChangeHeader(TranslationManager.GetTranslation("relations_headInbox"));

        // An empty inbox shows a warning text in GUIBottom, since no rows are added.
        if (RelationsManager.PlayersInvite.Count <= 0)
        {
            guiBottom.ChangeWarning(TranslationManager.GetTranslation("relations_noInbox"));
        }
    }

    public void ShowPlayersOwnInvite()
    {
        var guiBottom = (GUIBottom)GameManager.GetGUIElement(typeof(GUIBottom));
        guiBottom.ChangeScrollView(0);
        DestroyElements();
        DeactivateAllTabOverlays();
        TabActiveOverlays[3].gameObject.SetActive(true);
        InstantiateElements(GUIRelationsElement.RelationsElementMode.OwnInvite, RelationsManager.PlayersOwnInvite);
        guiBottom.ChangeHeader(TranslationManager.GetTranslation("relations_headOutbox"));

        if (RelationsManager.PlayersOwnInvite.Count <= 0)
        {
            guiBottom.ChangeWarning(TranslationManager.GetTranslation("relations_noOutbox"));
        }
    }

	public override void Close()
    {
        DestroyElements();
        base.Close();
    }

    public void OnClickFinishAllVisits()
    {
        var guiFinishAllVisits = GameManager.GetGUIElement(typeof(GUIFinishAllVisits));
        guiFinishAllVisits.Open();
    }

    /// <summary>
    /// A null or empty list adds no rows, but the scroll view is still reset.
    /// </summary>
    private void InstantiateElements(GUIRelationsElement.RelationsElementMode mode, List<RelationsManager.RelatedPlayer> players)
    {
        if (players != null && players.Count > 0)
        {
            foreach (RelationsManager.RelatedPlayer player in players)
            {
                InstantiateElements(mode, player);
            }
        }

        GameManager.GetGUIElement<GUIBottom>().ResetScrollView();
    }

    /// <summary>
    /// player defaults to null for add rows, which have no player.
    /// </summary>
    private void InstantiateElements(GUIRelationsElement.RelationsElementMode mode, RelationsManager.RelatedPlayer player = null)
    {
        // The row is created in the GUIBottom table, and its GUIRelationsElement component then
        // gets the mode and player.
        var relationsElement = GameManager.GetGUIElement<GUIBottom>().AddElementsToTable(RelationsElementPrefab.gameObject, false).GetComponent<GUIRelationsElement>();
        relationsElement.Initialize(mode, player);
        relationsElements.Add(relationsElement);
    }

    private void DestroyElements()
    {
        // Only tracked rows are destroyed, so anything else in the GUIBottom table stays.
        relationsElements.ForEach(DestroyElement);
        relationsElements.Clear();
    }

    void DestroyElement(GUIRelationsElement relationsElement)
    {
        Destroy(relationsElement.gameObject);
    }

    private void DeactivateAllTabOverlays()
    {
        foreach (UISprite tabOverlay in TabActiveOverlays)
        {
            tabOverlay.gameObject.SetActive(false);
        }
    }
}
