/*
 * Declares developer controls as empty methods, and Start destroys the component itself, so none
 * of it has any effect at runtime. SimulateSlowConnection has only a private setter, which is
 * never called, so it stays false.
 */
using System;
using AppodealAds.Unity.Android;
using SocialNetworks;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Development
{
    public class DeveloperManager : MonoBehaviourSingleton<DeveloperManager>
    {
        [SerializeField]
        internal GUIDeveloperPanel PopupPrefab;

        /// <summary>
        /// Gets a value indicating whether the simulation of a poor connection have to be applied or not.
        /// </summary>
        public bool SimulateSlowConnection { get; private set; }

        public void Start()
        {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }

        public void SetSimulateSlowConnection(bool slow)
        {
        }

        public void OpenDeveloperPanel()
        {
        }

        public void LimitFps(bool limit, int fps = 0)
        {
        }

        public void SetPoints(int pointValue)
        {
        }

        public void SetLevel(int levelValue)
        {
        }

        public void SetMoney(int moneyValue)
        {
        }

        public void SetCoins(int coinValue)
        {
        }
    }
}
