// Prefab assets of the cross-promotion module (Alvario.Modules.CrossPromotion), as its own prefab
// holds them and the scene hands them to the module (CrossPromotionSceneDetails): the pop-up with the
// panels CrossPromotionPopUp uses and a menu button for each of the games, promo and news menus, each
// button holding its menu; the containers the menus fill their grids with; and the event system the
// module adds when the scene has none. Only what the code looks up is on them.
using Alvario.Modules.CrossPromotion;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Prefabs
{
	/// <summary>Gives the scene's cross-promotion module (GameManager's crossPromoModule) its prefabs.</summary>
	public static void CrossPromotionSceneDetails(CrossPromotionModule module)
	{
		SetShowField(module, "PopUpPrefab", PromoPopUp());
		SetShowField(module, "EventSystemPrefab", Prefab("EventSystem", typeof(EventSystem)));
	}

	/// <summary>
	/// The pop-up: the centre panel (laid out by orientation) with the row of menu buttons, the
	/// scroll view whose panel takes the menus, and the loading circle; the menu buttons in the
	/// order the pop-up lists its menus: games, promo, news. The news menu finds the scroll view
	/// (to load more) when it is shown after the pop-up has set itself on it, so it is not first.
	/// </summary>
	private static GameObject PromoPopUp()
	{
		GameObject popUpGO = PromoObject("CrossPromotionPopUp", null);
		CrossPromotionPopUp popUp = popUpGO.AddComponent<CrossPromotionPopUp>();
		popUpGO.AddComponent<CanvasScaler>();
		popUp.HorizontalCenterPanel = PromoObject("HorizontalCenterPanel", popUpGO);
		popUp.menuButtonsPanel = PromoObject("MenuButtons", popUp.HorizontalCenterPanel);
		GameObject scrollView = PromoObject("ScrollView", popUp.HorizontalCenterPanel);
		scrollView.AddComponent<ScrollRect>();
		popUp.menusPanel = PromoObject("Menus", scrollView);
		popUp.LoadingCircleBackgroundGO = PromoObject("LoadingCircle", popUp.HorizontalCenterPanel);
		popUp.LoadingCircleBackgroundGO.AddComponent<Image>();
		GameObject gameContainer = PromoGameContainer();
		popUp.MenuButtonPrefabList.Add(PromoMenuButton<GamesMenu>("Games", gameContainer));
		popUp.MenuButtonPrefabList.Add(PromoMenuButton<PromoMenu>("Promo", gameContainer));
		popUp.MenuButtonPrefabList.Add(PromoMenuButton<NewsMenu>("News", PromoNewsContainer()));
		return PromoAsset(popUpGO);
	}

	/// <summary>
	/// A menu button: its look when its menu is shown and when not, and the menu with the grid it
	/// fills (the pop-up finds the menu among the active children and hides all but the chosen
	/// one); the news grid is a column, the games grids lay tiles out.
	/// The promo menu also has its welcome text and its notice for an empty list.
	/// </summary>
	private static GameObject PromoMenuButton<T>(string name, GameObject container) where T : CrossPromotionMenu
	{
		GameObject button = PromoObject(name + " Menu Button", null);
		GameObject menuGO = PromoObject(name + "Menu", button);
		T menu = menuGO.AddComponent<T>();
		menu.ButtonActiveGO = PromoObject("Active", button);
		menu.ButtonInactiveGO = PromoObject("Inactive", button);
		menu.ContainerPrefab = container;
		if (menu is PromoMenu)
		{
			SetShowField(menu, "welcomeTextCom", PromoObject("WelcomeText", menuGO).AddComponent<TextMeshProUGUI>());
			SetShowField(menu, "emptyTextCom", PromoObject("EmptyText", menuGO).AddComponent<TextMeshProUGUI>());
		}
		menu.GridGO = PromoObject("Grid", menuGO);
		if (menu is NewsMenu)
		{
			menu.GridGO.AddComponent<VerticalLayoutGroup>();
		}
		else
		{
			menu.GridGO.AddComponent<GridLayoutGroup>();
		}
		return PromoAsset(button);
	}

	/// <summary>
	/// A game's tile (PromoContainer): picture, text, the start and download buttons, and the
	/// banderole with the reward and its currency; the plugin that starts an installed game.
	/// </summary>
	private static GameObject PromoGameContainer()
	{
		GameObject tile = PromoObject("Game Container", null);
		PromoContainer container = tile.AddComponent<PromoContainer>();
		tile.AddComponent<WhatsUpPlugin>();
		SetShowField(container, "imageCom", PromoObject("Image", tile).AddComponent<RawImage>());
		SetShowField(container, "textCom", PromoObject("Text", tile).AddComponent<TextMeshProUGUI>());
		container.StartGameButtonGO = PromoObject("StartButton", tile);
		container.DownloadGameButtonGO = PromoObject("DownloadButton", tile);
		container.BanderoleGO = PromoObject("Banderole", tile);
		SetShowField(container, "banderoleRewardAmountTextCom", PromoObject("Amount", container.BanderoleGO).AddComponent<TextMeshProUGUI>());
		SetShowField(container, "banderoleRewardAmountImageCom", PromoObject("Currency", container.BanderoleGO).AddComponent<RawImage>());
		return PromoAsset(tile);
	}

	/// <summary>
	/// A news article (NewsContainer): icon, header, the fold buttons and the body (folded in),
	/// which takes a text for each run of text and an image for each picture of the article.
	/// </summary>
	private static GameObject PromoNewsContainer()
	{
		GameObject article = PromoObject("News Container", null);
		NewsContainer container = article.AddComponent<NewsContainer>();
		GameObject icon = PromoObject("Icon", article);
		icon.AddComponent<RawImage>();
		SetShowField(container, "iconGO", icon);
		container.HeaderGO = PromoObject("Header", article);
		container.HeaderGO.AddComponent<TextMeshProUGUI>();
		container.FoldOutButtonGO = PromoObject("FoldOut", article);
		container.FoldInButtonGO = PromoObject("FoldIn", article);
		container.FoldInButtonGO.SetActive(false);
		container.BodyPanelGO = PromoObject("Body", article);
		container.BodyPanelGO.SetActive(false);

		GameObject text = PromoObject("News Text", null);
		text.AddComponent<TextMeshProUGUI>();
		container.TextPrefab = PromoAsset(text);

		GameObject image = PromoObject("News Image", null);
		NewsImage newsImage = image.AddComponent<NewsImage>();
		image.AddComponent<LayoutElement>();
		image.AddComponent<Button>().enabled = false;
		GameObject picture = PromoObject("Picture", image);
		SetShowField(newsImage, "layoutEleCom", picture.AddComponent<LayoutElement>());
		SetShowField(newsImage, "imageCom", picture.AddComponent<RawImage>());
		newsImage.OverlayPrefab = PromoAsset(PromoObject("Video Overlay", null));
		container.ImagePrefab = PromoAsset(image);
		return PromoAsset(article);
	}

	/// <summary>A UI object under the parent; a root is made inactive, so nothing of it wakes.</summary>
	private static GameObject PromoObject(string name, GameObject parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent == null)
		{
			go.SetActive(false);
		}
		else
		{
			go.transform.SetParent(parent.transform, false);
		}
		return go;
	}

	private static GameObject PromoAsset(GameObject root)
	{
		Engine.MakeAsset(root);
		return root;
	}
}
