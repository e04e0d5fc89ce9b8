/*
 * Opens and closes the cross-promotion pop-up and holds the settings and texture cache its menus
 * share. OpenCrossPromotion raises OnOpenCrossPromotion and makes sure an EventSystem exists. It
 * then either creates the pop-up once and activates its first menu, or re-enables the existing
 * pop-up. Closing only deactivates it, so the menus and their downloaded data persist between
 * openings. Awake needs a TextureCache component on the same object.
 */
namespace Alvario.Modules.CrossPromotion
{
    using UnityEngine;
	using Alvario.Cache;
    using Alvario.Modules.Core;
    using UnityEngine.EventSystems;
    using System;
    
    public class CrossPromotionModule : MonoBehaviour, IModule, ICrossPromotionModule
    {
        [SerializeField]
        protected GameObject EventSystemPrefab;

        [SerializeField]
        protected GameObject PopUpPrefab;
        
        public int UserID = 1000034;
        public int GameID = 82;
        /// <summary>
        /// Each menu's download cooldown restarts from this value; SetRefreshCooldownSeconds
        /// replaces it.
        /// </summary>
        public float RefreshCooldownSeconds = 10;

        public event Action OnOpenCrossPromotion;
        public event Action OnCloseCrossPromotion;

        public void OnRegister()
        { }

        public void OnGameInitialized()
        { }

        public void Dispose()
        { }

        public void OpenCrossPromotion()
        {
            if (OnOpenCrossPromotion != null)
            {
                OnOpenCrossPromotion();
            }
            // UI input needs an EventSystem, so one is created under this object only when the
            // scene has none.
            EventSystem[] eventSystems = FindObjectsOfType<EventSystem>();
            if (eventSystems == null || eventSystems.Length == 0)
            {
                GameObject newEventSystemGO = Instantiate(EventSystemPrefab, transform);
                newEventSystemGO.transform.localScale = Vector3.one;
            }

            if (PopUpGO == null)
            { 
                PopUpGO = Instantiate(PopUpPrefab, transform);
                PopUpGO.transform.localScale = Vector3.one;
                // Must be set before a menu runs, because menus reach the texture cache and the
                // cooldown through PopUp.CrossPromotionModule.
                PopUp.CrossPromotionModule = this;

                if (PopUp.MenuList.Count > 0)
                {
                    // Reset to -1 so _MenuButtonPressed doesn't treat menu 0 as already active and
                    // skip it.
                    PopUp.ActiveMenuID = -1;
                    PopUp._MenuButtonPressed(PopUp.MenuList[0]);
                }
            }
            else
            {
                PopUp.gameObject.SetActive(true);
            }
        }
        
        public void CloseCrossPromotion()
        {
            if (OnCloseCrossPromotion != null)
            {
                OnCloseCrossPromotion();
            }
            PopUp.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (PopUpGO != null && PopUpGO.activeInHierarchy == true)
            {
                // Escape closes the pop-up only while it is visible in the hierarchy; on Android
                // the back key also arrives as Escape.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    CloseCrossPromotion();
                }
            }
        }

        public virtual void SetUserID(int userID)
        {
            UserID = userID;
        }

        public virtual void SetGameID(int gameID)
        {
            GameID = gameID;
        }

        public virtual void SetRefreshCooldownSeconds(float seconds)
        {
            RefreshCooldownSeconds = seconds;
        }

        public GameObject PopUpGO { get; set; }
        /// <summary>
        /// Looks up the component on every access and is valid only after OpenCrossPromotion has
        /// created PopUpGO.
        /// </summary>
        public CrossPromotionPopUp PopUp
        {
            get
            {
                return PopUpGO.GetComponent<CrossPromotionPopUp>();
            }
        }
        public TextureCache TextureCache { get; set; }

        void Awake()
		{
            InitializeCache ();
		}

        public void InitializeCache()
        {
            TextureCache = GetComponent<TextureCache>();
            // The cache is loaded under a fixed key before its cleanup runs.
            TextureCache.LoadCache("CPT1531");
            TextureCache.CleanUpCache();
        }
    }
}
