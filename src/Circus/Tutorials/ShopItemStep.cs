/*
 * Makes the buy button of a named shop item the click target, retrying once the shop reports it
 * was set, and fires OnInfoShown when the shop reports item info. Listeners are placed on
 * ShopManager events at start and removed in EndStep.
 */
using UnityEngine;
using System.Collections;

namespace Circus.Tutorials
{
    class ShopItemStep : InputStep
    {
        [SerializeField]
        internal UnityEngine.Events.UnityEvent OnInfoShown;

        [SerializeField]
        internal string ShopItem;

        /// <summary>
        /// Name kept for the delayed retry; cleared only after the retry finds a match.
        /// </summary>
        string _shopItemToSet;


        internal override void StartStep()
        {
            // base.StartStep still wires any ClickObject set in the inspector before the shop item
            // lookup.
            base.StartStep();

            SetShopItemClickable(ShopItem);
        }


        /// <summary>
        /// Replaces ShopManager.OnShopSet and OnItemInfo with new events, dropping any listeners
        /// other code added. If the item is not in ActualShopElements yet, only a warning is logged
        /// and the OnShopSet listener retries later.
        /// </summary>
        void SetShopItemClickable(string buildingName)
        {
            _shopItemToSet = buildingName;

            ShopManager.OnShopSet = new UnityEngine.Events.UnityEvent();
            ShopManager.OnShopSet.AddListener(StartSetShopItemCoroutine);

            ShopManager.OnItemInfo = new UnityEngine.Events.UnityEvent();
            ShopManager.OnItemInfo.AddListener(OnBoughtShopItemCallback);

            var shopElement = ShopManager.ActualShopElements.Find(obj => obj.Data.Name == _shopItemToSet);

            if (shopElement == null)
            {
                Debug.LogWarning("Shop Element not found!");
                return;
            }

            SetClickableObject(shopElement.ButtonBuy.gameObject);
        }


        internal override void EndStep()
        {
            base.EndStep();

            RemoveListener();
        }


        void RemoveListener()
        {
            if (ShopManager.OnShopSet != null)
            {
                ShopManager.OnShopSet.RemoveListener(StartSetShopItemCoroutine);
            }

            if (ShopManager.OnItemInfo != null)
            {
                ShopManager.OnItemInfo.RemoveListener(OnBoughtShopItemCallback);
            }

            if (OnInfoShown != null)
            {
                OnInfoShown.RemoveAllListeners();
            }
        }


        /// <summary>
        /// Removes itself from OnShopSet, so only the first shop refresh starts a retry.
        /// </summary>
        void StartSetShopItemCoroutine()
        {
            StartCoroutine(SetShopItemClickableCallback());
            ShopManager.OnShopSet.RemoveListener(StartSetShopItemCoroutine);
        }


        /// <summary>
        /// RemoveAllListeners clears the runtime listeners after the first invoke; persistent
        /// inspector listeners are not touched by it.
        /// </summary>
        void OnBoughtShopItemCallback()
        {
            if (OnInfoShown == null)
            {
                return;
            }

            OnInfoShown.Invoke();
            OnInfoShown.RemoveAllListeners();
        }


        IEnumerator SetShopItemClickableCallback()
        {
            // Wait for the UI to Update
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            var shopElement = ShopManager.ActualShopElements.Find(obj => obj.Data.Name == _shopItemToSet);

            if (shopElement == null)
            {
                Debug.LogWarning("Shop Element not found!");
                yield break;
            }

            // Now the shopElement is in the Actual list and is active.
            SetClickableObject(shopElement.ButtonBuy.gameObject);

            _shopItemToSet = string.Empty;
        }
    }
}
