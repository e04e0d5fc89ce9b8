/*
 * Shop window that keeps one tab visibly active. Each tab click first tells ShopManager to switch
 * tabs, then clears every overlay and lights only the tab whose Identifier matches
 * ShopManager.ActualShopTab. The highlight therefore follows the manager's state, not the button
 * pressed. Open closes the relations window and sets the bottom header before opening. Close
 * clears the overlays and has ShopManager destroy the shop elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIShop : GUIBase
{
	[Serializable]
	public class GUIShopTabs
	{
		public ShopManager.ShopTab Identifier;

		public GameObject TabActiveOverlay;

		public UILabel TabBadge;
	}

	[SerializeField]
	public UIAtlas AtlasIconsOriginal;

	[SerializeField]
	public UIAtlas AtlasIconsHelper;

	public List<GUIShopTabs> Tabs;

	public override void Open()
	{
		GameManager.GetGUIElement<GUIRelations>().Close();
		((GUIBottom)GameManager.GetGUIElement(typeof(GUIBottom))).ChangeHeader(TranslationManager.GetTranslation("shop_head"));
		base.Open();
	}

	public override void Close()
	{
		base.Close();
		DeactivateAllTabs();
		ShopManager.DestroyShopElements();
	}

	public void OnClickFields()
	{
		ShopManager.ChangeShopTab(ShopManager.ShopTab.Fields);
		DeactivateAllTabs();
		ActivateActiveTab();
	}

	public void OnClickArtists()
	{
		ShopManager.ChangeShopTab(ShopManager.ShopTab.Artists);
		DeactivateAllTabs();
		ActivateActiveTab();
	}

	public void OnClickAnimals()
	{
		ShopManager.ChangeShopTab(ShopManager.ShopTab.Animals);
		DeactivateAllTabs();
		ActivateActiveTab();
	}

	public void OnClickBuildings()
	{
		ShopManager.ChangeShopTab(ShopManager.ShopTab.Buildings);
		DeactivateAllTabs();
		ActivateActiveTab();
	}

	public void OnClickDecoration()
	{
		ShopManager.ChangeShopTab(ShopManager.ShopTab.Decoration);
		DeactivateAllTabs();
		ActivateActiveTab();
	}

	public void OnClickTools()
	{
		ShopManager.ChangeShopTab(ShopManager.ShopTab.Tools);
		DeactivateAllTabs();
		ActivateActiveTab();
	}

	/// <summary>
	/// Re-syncs the highlight with ShopManager.ActualShopTab when the tab is changed elsewhere.
	/// </summary>
	public void UpdateTabs()
	{
		DeactivateAllTabs();
		ActivateActiveTab();
	}

	public UILabel GetTabBadge(int category)
	{
		// category is compared with the integer value of each tab's Identifier. The method returns
		// null when no configured tab matches.
		GUIShopTabs gUIShopTabs = Tabs.Find((GUIShopTabs t) => (int)t.Identifier == category);
		if (gUIShopTabs == null)
		{
			return null;
		}
		return gUIShopTabs.TabBadge;
	}

	public void HideAllTabBadges()
	{
		foreach (GUIShopTabs tab in Tabs)
		{
			tab.TabBadge.gameObject.SetActive(false);
		}
	}

	private void ActivateActiveTab()
	{
		// If no configured tab matches the current shop tab, no overlay is lit.
		GUIShopTabs gUIShopTabs = Tabs.Find((GUIShopTabs obj) => obj.Identifier == ShopManager.ActualShopTab);
		if (gUIShopTabs != null)
		{
			gUIShopTabs.TabActiveOverlay.SetActive(true);
		}
	}

	private void DeactivateAllTabs()
	{
		for (int i = 0; i < Tabs.Count; i++)
		{
			Tabs[i].TabActiveOverlay.SetActive(false);
		}
	}
}
