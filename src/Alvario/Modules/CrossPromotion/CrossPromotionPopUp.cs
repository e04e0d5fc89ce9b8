/*
 * Root of the pop-up UI: it builds a tab button and a menu for each prefab, switches between
 * menus, fits the canvas to the screen orientation and shows a loading circle. Awake instantiates
 * each button prefab, moves the menu found inside it under menusPanel and registers it in
 * MenuList. _MenuButtonPressed activates one menu and asks it to refresh. Update counts down every
 * menu's refresh cooldown and passes orientation changes to UpdateLayout, which resizes the canvas
 * and relays the orientation to each menu.
 */
namespace Alvario.Modules.CrossPromotion
{
    using System.Collections.Generic;
    using UnityEngine;
    using TMPro;
    using Alvario.Modules.CrossPromotion;
    using Languages;
    using UnityEngine.UI;

    public class CrossPromotionPopUp : MonoBehaviour
    {
        public GameObject menusPanel;
        public GameObject menuButtonsPanel;

        public GameObject HorizontalCenterPanel;

        /// <summary>
        /// Index of the menu active before the last switch; -1 when none was.
        /// </summary>
        public int PreviousMenuID;

        public GameObject LoadingCircleBackgroundGO;
        public GameObject LoadingCircleRelativeTextGO;
        public GameObject LoadingCircleAbsoluteTextGO;

        public List<GameObject> MenuButtonPrefabList = new List<GameObject>();

        /// <summary>
        /// Reference resolutions for the CanvasScaler, swapped between landscape and portrait.
        /// </summary>
        protected Vector2 landscapeCanvasSize = new Vector2(800, 600);
        protected Vector2 portraitCanvasSize = new Vector2(600, 800);

        /// <summary>
        /// Only the width differs between orientations; the height delta stays 0 in both.
        /// </summary>
        protected Vector2 landscapeHorizontalCenterPanelSize = new Vector2(800, 0);
        protected Vector2 portraitHorizontalCenterPanelSize = new Vector2(450, 0);

        public CrossPromotionModule CrossPromotionModule { get; set; }

        [SerializeField]
        protected List<CrossPromotionMenu> menuList = new List<CrossPromotionMenu>();
        public List<CrossPromotionMenu> MenuList { get { return menuList; } set { menuList = value; } }
        /// <summary>
        /// -1 means no menu is active; the module resets it to -1 before opening the first menu.
        /// </summary>
        public int ActiveMenuID = -1;
        public string HomePageURL = "https://www.alvario.com/";

        void Awake() {
            // systemMemorySize is given in megabytes, so at 750 or less the prefab with exactly
            // this name is skipped and its menu is never created.
            int systemRam = SystemInfo.systemMemorySize;

            string lowMemoryGameMenuButtonPrefabName = "100 Games Menu Button";
            foreach (GameObject menuButton in MenuButtonPrefabList) {
                if (systemRam <= 750 &&
                    menuButton.name == lowMemoryGameMenuButtonPrefabName) //Disable 100 Games Menu. Memory issues.
                {
                    continue;
                }

                GameObject newMenuButton = Instantiate(menuButton, menuButtonsPanel.transform);
                newMenuButton.transform.localScale = Vector3.one;
                // The first CrossPromotionMenu inside the button prefab is taken and reparented to
                // menusPanel, so buttons and menus sit in separate panels.
                GameObject newMenu = newMenuButton.GetComponentInChildren<CrossPromotionMenu>().gameObject;
                newMenu.transform.SetParent(menusPanel.transform);
                newMenu.GetComponent<CrossPromotionMenu>().PopUp = this;
                MenuList.Add(newMenu.GetComponent<CrossPromotionMenu>());
            }
        }

        private void Update()
        {
            if (OrientationHelper.HasOrientationChanged())
            {
                UpdateLayout();
            }

            // Runs only while the pop-up object is active, for hidden menus too. At 60 fps a
            // 10-second cooldown takes about 600 frames and can end slightly below zero.
            foreach (CrossPromotionMenu menu in MenuList)
            {
                if (menu.SecondsUntilRefresh > 0)
                {
                    menu.SecondsUntilRefresh -= Time.deltaTime;
                }
            }
        }

        public void UpdateLayout()
        {
            // If the helper reports neither landscape nor portrait, nothing changes.
            if (OrientationHelper.IsLandscape)
            {
                GetComponent<CanvasScaler>().referenceResolution = landscapeCanvasSize;
                HorizontalCenterPanel.GetComponent<RectTransform>().sizeDelta = landscapeHorizontalCenterPanelSize;


                foreach (CrossPromotionMenu menu in MenuList)
                {
                    menu.UpdateContainerLayout(true);
                }
            }
            else if (OrientationHelper.IsPortrait)
            {
                GetComponent<CanvasScaler>().referenceResolution = portraitCanvasSize;
                HorizontalCenterPanel.GetComponent<RectTransform>().sizeDelta = portraitHorizontalCenterPanelSize;

                foreach (CrossPromotionMenu menu in MenuList)
                {
                    menu.UpdateContainerLayout(false);
                }
            }
        }

        public void OpenHomePage()
        {
            Application.OpenURL(HomePageURL);
        }

        public void _AlvarioButtonPressed()
        {
            OpenHomePage();
        }

        public void _CloseButtonPressed()
        {
            this.CrossPromotionModule.CloseCrossPromotion();
        }

        public void _MenuButtonPressed(CrossPromotionMenu newMenu)
        {
            // Pressing the current tab does nothing; IndexOf returns -1 for a menu that isn't in
            // the list.
            if (ActiveMenuID == MenuList.IndexOf(newMenu))
            {
                return;
            }

            PreviousMenuID = ActiveMenuID;

            // A menu left mid-download is flagged through MenuChangedWhileRefreshing and its
            // loading state is cleared before the new menu starts.
            if (PreviousMenuID >= 0 && PreviousMenuID < MenuList.Count && MenuList[PreviousMenuID].Refreshing)
            {
                MenuList[PreviousMenuID].MenuChangedWhileRefreshing = true;
                MenuList[PreviousMenuID].Refreshing = false;
            }

            ActiveMenuID = MenuList.IndexOf(newMenu);

            // Shows an empty loading circle before the new menu begins refreshing.
            UpdateLoadingCircle(0, 0);

            foreach (CrossPromotionMenu menu in menuList)
            {
                // Every menu is toggled, so only newMenu stays visible.
                menu.SetMenuActive(menu == newMenu);
            }

            // No layout update or refresh happens when newMenu isn't in MenuList.
            if (ActiveMenuID >= 0 && ActiveMenuID < MenuList.Count)
            { 
                UpdateLayout();
                MenuList[ActiveMenuID].UpdateContent();
            }
        }

        /// <summary>
        /// percent at 0 or below shows the circle and 1 or above hides it; values in between only
        /// change the fill amount.
        /// </summary>
        public void UpdateLoadingCircle(float percent, int bytesDownloaded)
        {
            if (percent <= 0)
            {
                LoadingCircleBackgroundGO.SetActive(true);
            }
            else if(percent >= 1)
            {
                LoadingCircleBackgroundGO.SetActive(false);
            }

            Image image = LoadingCircleBackgroundGO.GetComponent<Image>();

            image.fillAmount = percent;
        }

        /// <summary>
        /// Uses decimal units with rounding: 999 gives "999Byte", 1499 gives "1KB" and 2600000
        /// gives "3MB".
        /// </summary>
        public string GetBytesWithMagnitude(int bytes)
        {
            if (bytes < 1000)
            {
                return bytes + "Byte";
            }
            else if (bytes < 1000000)
            {
                return Mathf.Round(bytes / 1000f).ToString() + "KB";
            }
            else
            {
                return Mathf.Round(bytes / 1000000f).ToString() + "MB";
            }
        }
    }
}
