/*
 * Runs the level-up sequence. Initialize stores the server's rewards and tells the shop which
 * items were unlocked. It then launches a firework effect and sounds, closes the shop, shows the
 * level-up window, refreshes several data sets from the server and records an analytics event.
 * CloseWindow winds this down: it stops the firework, may play a tent-upgrade cutscene, notifies
 * OnLevelUp and refreshes object info displays. The static methods work through the component
 * stored in Awake, so it must have awoken before either is called.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class LevelupManager : MonoBehaviour
{
    public class LevelupInfo
    {
        public int ID;

        public string Name;

        public int Type;
    }

    public delegate void LevelUpCallback(int level);

    public static List<LevelupInfo> LevelupInfos
    {
        get;
        private set;
    }

    public static List<ProductionManager.Item> LevelupItems
    {
        get;
        private set;
    }

    public static int LevelupMoney
    {
        get;
        private set;
    }

    public static int LevelupDiamonds
    {
        get;
        private set;
    }

    private static LevelupManager instance;

    /// <summary>
    /// A public static delegate field that CloseWindow calls with the player's level; Initialize
    /// does not call it.
    /// </summary>
    public static LevelUpCallback OnLevelUp;

    private GameObject instantiatedParticleFirework
    {
        get;
        set;
    }

    [SerializeField]
    private AudioClip fireworkSound;

    [SerializeField]
    private AudioClip levelupSound;

    [SerializeField]
    private GameObject particleFirework;

    public static void Initialize(List<LevelupInfo> levelupInfos, List<ProductionManager.Item> levelupItems, int levelupMoney, int levelupDiamonds)
    {
        LevelupInfos = levelupInfos;
        LevelupItems = levelupItems;
        LevelupMoney = levelupMoney;
        LevelupDiamonds = levelupDiamonds;

        List<int> newUnlockedItems = new List<int>();
        for (int i = 0; i < levelupInfos.Count; ++i)
        {
            // Entries of Type 1 are passed to the shop by ID as newly unlocked items.
            if (LevelupInfos[i].Type == 1)
            {
                newUnlockedItems.Add(LevelupInfos[i].ID);
            }
        }

        ShopManager.SetNewUnlockedItems(newUnlockedItems);

        RaycastHit hit;
        // The firework spawns where the camera ray meets the ground. With no hit, nothing is
        // created and the property keeps whatever it held before.
        if (CameraController.RayCastToGround(out hit))
        {
            instance.instantiatedParticleFirework = Instantiate(instance.particleFirework, hit.point, Quaternion.identity) as GameObject;
        }

        AudioManager.PlaySound(instance.levelupSound, 1, false);
        AudioManager.PlaySound(instance.fireworkSound, 1, false);

        // close shop
        GameManager.GetGUIElement<GUIShop>().Close();

        ((GUILevelupMenu)GameManager.GetGUIElement(typeof(GUILevelupMenu))).ShowWindow();

        NetworkRequests.GetItems();
        NetworkRequests.GetCircusCustomers();
        NetworkRequests.GetConfettiCustomers();
        NetworkRequests.GetNewPaymentOffers(false);
        NetworkRequests.GetCurrentStructurePack();

        MobileAppTrackingManager.TriggerEventLevelUp(GameManager.Player.Level);
    }

    public static void CloseWindow()
    {
        if (instance.instantiatedParticleFirework != null)
        {
            // Turning off looping lets the current particles finish, and the object is destroyed
            // three seconds later.
            instance.instantiatedParticleFirework.GetComponent<ParticleSystem>().loop = false;
            Destroy(instance.instantiatedParticleFirework, 3);
        }

        if (PlayerPrefs.HasKey("ShowUpgradeTentAnimation"))
        {
            // Because this method is static, the coroutine runs on the circus building component.
            // The PlayerPrefs key is only checked here and not removed.
            BuildingCircus.Instance.StartCoroutine(StartTentUpgradeCutscene());
        }

        if (OnLevelUp != null)
        {
            OnLevelUp(GameManager.Player.Level);
        }

        ObjectInfoDisplayManager.ActivateAllDisplays();
        ObjectInfoDisplayManager.UpdateAllDisplays();
    }

    private static IEnumerator StartTentUpgradeCutscene()
    {
        // Saved so the camera can fly back to where the player left it.
        Vector3 oldCameraPosition = CameraController.CameraTransform.position;
        Quaternion oldCameraRotation = CameraController.CameraTransform.rotation;

        // Clicks stay blocked for about seven seconds: 2.5 for the camera flight, 0.5 into the
        // scale tween, 2 for the reverse tween and 2 after the camera heads back.
        GameManager.SetClickBlock(true, true);

        VisitorManager.HideAllVisitor(true);

        CameraController.MoveToPoint(BuildingCircus.Instance.TentUpgradCameraPosition, BuildingCircus.Instance.TentUpgradCameraRotation, 2, true);
        yield return new WaitForSeconds(2.5f);

        BuildingCircus.Instance.GetComponent<TweenScale>().enabled = true;
        BuildingCircus.Instance.GetComponent<TweenScale>().PlayForward();
        yield return new WaitForSeconds(.5f);

        // The tent model is swapped for the current level midway, between the forward and the
        // reverse scale tween.
        CircusShowManager.UpdateCircusTentModel(GameManager.Player.Level);

        GameObject particle = Instantiate(ProductionManager.StructureLevelUpParticle);
        particle.transform.position = BuildingCircus.Instance.transform.position;
        Destroy(particle, 5.0f);

        BuildingManager.PlayLevelUpSound();

        BuildingCircus.Instance.GetComponent<TweenScale>().enabled = true;
        BuildingCircus.Instance.GetComponent<TweenScale>().PlayReverse();
        yield return new WaitForSeconds(2);

        CameraController.MoveToPoint(oldCameraPosition, oldCameraRotation, 2, true);

        VisitorManager.HideAllVisitor(false);
        yield return new WaitForSeconds(2);
        GameManager.SetClickBlock(false, false);

        yield return null;
    }

    private void Awake()
    {
        instance = this;
    }
}
