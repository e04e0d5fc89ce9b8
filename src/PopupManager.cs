/*
 * Creates NGUI message popups from prefabs and opens GUIBase windows, through a singleton set in
 * Awake that the static methods rely on. NewPopup instantiates the chosen prefab, pushes it onto
 * activePopups, offsets and layers it by stack size, fills its text and wires each button. The
 * close methods take entries off the end of that list. Optional open and close EventDelegates run
 * after a popup is created or closed. OpenPopup reuses a GUI element from GameManager or creates
 * one under PopupRoot, and can attach a click-blocker layer.
 */
using System.Collections.Generic;
using Circus.Popups;
using UnityEngine;

public class PopupManager : MonoBehaviour {
    //	Singleton
    private static PopupManager instance;
    /// <summary>
    /// Reads through the singleton, so it works only after Awake has run.
    /// </summary>
    public static GUIGenericPremiumPopup GenericPremiumPopup { get { return instance._genericPremiumPopup; } }
    [SerializeField] private GUIGenericPremiumPopup _genericPremiumPopup;

    /// <summary>
    /// Stack of open popups. The last entry is the newest, and CloseCurrentPopup removes it.
    /// </summary>
    private List<Popup> activePopups;
    public GameObject[] Clickblocker;
    public int Depth;
    private EventDelegate eventPopupClose;
    private EventDelegate eventPopupOpen;
    private int popupNumber;
    public List<Popup> PopupPrefabs;
    public Transform PopupRoot;
    private Vector2 regularPosition;
    private Vector2 screenResolution;

    /// <summary>
    /// Reset to true in Start, so a value set through ChangeClosingPopupAfterEveryButtonClick
    /// before Start is overwritten.
    /// </summary>
    private bool closeAfterEveryClick = true;

    private UIRoot uiRoot {
        get {
            // Uses the first root registered in NGUI's UIRoot.list. A null result makes
            // IsEverythingValid refuse to build popups.
            if (UIRoot.list[0] != null) {
                return UIRoot.list[0];
            }
            Debug.LogWarning("There is no NGUI-UIRoot script in the scene");
            return null;
        }
    }

    private void Awake() {
        instance = this;
        activePopups = new List<Popup>();
    }

    private void Start() {
        SetScreenResolution();
        closeAfterEveryClick = true;
    }

    /// <summary>
    /// Single-button popup. A button with no target becomes a close button in the full overload.
    /// </summary>
    public static Popup NewPopup(string message, string buttonText) {
        var buttons = new List<PopupButton>();
        buttons.Add(new PopupButton(buttonText));
        return NewPopup(message, buttons);
    }

    public static Popup NewPopup(string message, PopupButton firstButton, PopupButton secondButton) {
        var buttons = new List<PopupButton>();
        buttons.Add(firstButton);
        buttons.Add(secondButton);
        return NewPopup(message, buttons);
    }

    public static Popup NewPopup(string message, List<PopupButton> buttonList) {
        // Returns null while no manager exists. Otherwise it uses the prefab index last set by
        // ChangePopupNumber, which is 0 by default.
        if (instance == null) {
            return null;
        }
        return NewPopup(message, buttonList, instance.popupNumber);
    }

    public static Popup NewPopup(string message, List<PopupButton> buttonList, int popupNumber) {
        // popupNumber must be a valid index into PopupPrefabs; this overload does not range-check
        // it.
        if (instance.IsEverythingValid(instance.PopupPrefabs[popupNumber])) {
            var popup = Instantiate(instance.PopupPrefabs[popupNumber]);
            // Added before positioning, because PositionPopup derives offset and depth from the
            // list count.
            instance.activePopups.Add(popup);
            instance.PositionPopup(popup);
            popup.Label.text = message;

            for (var i = 0; i < popup.Buttons.Count; i++) {
                if (i < buttonList.Count) {
                    // A button without a target is turned into a plain close button. A button with
                    // a target gets a close delegate ahead of its own when closeAfterEveryClick is
                    // set, so the popup closes before its callback runs.
                    if (buttonList[i].MethodTarget == null) {
                        buttonList[i].MethodTarget = instance;
                        buttonList[i].MethodName = "CloseCurrentPopup";
                    } else if (instance.closeAfterEveryClick) {
                        popup.Buttons[i].ButtonScript.onClick.Add(new EventDelegate(instance, "CloseCurrentPopup"));
                    }

                    popup.Buttons[i].ButtonScript.onClick.Add(buttonList[i].GetEventDelegate());
                    popup.Buttons[i].LabelScript.text = buttonList[i].Text;
                } else {
                    // Prefab slots beyond the requested buttons are destroyed. For example, a
                    // two-slot prefab given one PopupButton keeps slot 0 and destroys slot 1's
                    // button object.
                    Destroy(popup.Buttons[i].ButtonScript.gameObject);
                }
            }

            if (instance.eventPopupOpen != null && instance.eventPopupOpen.isValid) {
                instance.eventPopupOpen.Execute();
            }

            return popup;
        }

        return null;
    }

    public static void CloseNewestPopup() {
        instance.CloseCurrentPopup();
    }

    public static void CloseAllPopups() {
        // Walks backwards so removing an entry does not shift the indices still to be visited.
        for (var i = instance.activePopups.Count - 1; i >= 0; i--) {
            if (instance.activePopups[i] != null) {
                instance.ClosePopup(i);
            }
        }
    }

    public void CloseCurrentPopup() {
        // Closes the newest popup, whichever popup's button triggered the call.
        ClosePopup(instance.activePopups.Count - 1);
    }

    public void ClosePopup(int index) {
        var popup = instance.activePopups[index];
        // Removes by reference, then destroys the GameObject and runs the close hook if one is
        // set.
        instance.activePopups.Remove(popup);
        Destroy(popup.gameObject);

        if (instance.eventPopupClose != null && instance.eventPopupClose.isValid) {
            instance.eventPopupClose.Execute();
        }
    }

    public static void ChangePopupNumber(int number) {
        if (instance == null) {
            return;
        }
        // The index is kept only when a prefab exists there; otherwise the previous choice stays.
        if (instance.PopupPrefabs.Count > number && instance.PopupPrefabs[number] != null) {
            instance.popupNumber = number;
        } else {
            Debug.Log("There is no Popup Prefab at this index");
        }
    }

    public static void ChangeEventPopupOpen() {
        if (instance.eventPopupOpen != null) {
            // Clears and drops the open hook. The overload below calls this before storing a new
            // hook.
            instance.eventPopupOpen.Clear();
            instance.eventPopupOpen = null;
        }
    }

    public static void ChangeEventPopupOpen(EventDelegate eventPopupOpen) {
        ChangeEventPopupOpen();
        instance.eventPopupOpen = eventPopupOpen;
    }

    public static void ChangeEventPopupClose() {
        if (instance.eventPopupClose != null) {
            // Clears and drops the close hook. The overload below calls this before storing a new
            // hook.
            instance.eventPopupClose.Clear();
            instance.eventPopupClose = null;
        }
    }

    public static void ChangeEventPopupClose(EventDelegate eventPopupClose) {
        ChangeEventPopupClose();
        instance.eventPopupClose = eventPopupClose;
    }

    //xPos and yPos are in the range [-1, 1]: pos = -1 => left/bottom, pos = 0 => center, pos = 1 => top/right
    public static void ChangeRegularPosition(float xPos, float yPos) {
        // Scales by half the computed resolution, so 1 reaches the edge. For example, width 1280
        // and xPos 1 give x = 640. The resolution is set in Start, so a call before Start gives
        // (0, 0).
        instance.regularPosition = new Vector2(instance.screenResolution.x * 0.5f * xPos,
            instance.screenResolution.y * 0.5f * yPos);
    }

    public static void ChangeClosingPopupAfterEveryButtonClick(bool closeAfterEveryClick) {
        instance.closeAfterEveryClick = closeAfterEveryClick;
    }

    public static int GetPopupsOpenCount() {
        return instance.activePopups.Count;
    }

    private void SetScreenResolution() {
        // Converts screen pixels to NGUI units through the root's activeHeight. For example, a
        // 1920x1080 screen with activeHeight 720 gives a factor of 0.667 and a resolution of
        // 1280x720.
        var scalingFactor = (float) uiRoot.activeHeight / Screen.height;
        screenResolution.x = Mathf.Ceil(Screen.width * scalingFactor);
        screenResolution.y = Mathf.Ceil(Screen.height * scalingFactor);
    }

    private void PositionPopup(Popup popup) {
        // Parented under this manager, so localPosition is relative to it.
        popup.transform.parent = transform;
        popup.transform.localScale = new Vector3(1, 1, 1);
        // The popup is already in activePopups, so Count - 1 is its own index. The first popup
        // sits at regularPosition, and each further one sits 10 units lower and further left.
        popup.transform.localPosition = new Vector3(regularPosition.x - 10f * (activePopups.Count - 1),
            regularPosition.y - 10f * (activePopups.Count - 1), 0);

        // For example, Depth 100 with one open popup gives background 102, label and button
        // sprites 103, and button labels 104. Each further popup starts two higher.
        var depth = Depth + activePopups.Count * 2;

        popup.BackgroundSprite.depth = depth;
        popup.Label.depth = depth + 1;

        for (var i = 0; i < popup.Buttons.Count; i++) {
            popup.Buttons[i].LabelScript.depth = depth + 2;
            popup.Buttons[i].SpriteScript.depth = depth + 1;
        }
    }

    private bool IsEverythingValid(Popup popupPrefab) {
        // Requires a UI root, a background sprite, a label and at least one button slot. Each
        // missing piece logs a warning and returns false.
        if (uiRoot != null) {
            if (popupPrefab.BackgroundSprite != null && popupPrefab.Label != null) {
                if (popupPrefab.Buttons != null && popupPrefab.Buttons.Count > 0) {
                    return true;
                }
                Debug.LogWarning("You need at least one button in your Popup-Script");
            } else {
                Debug.LogWarning("You need a Background Sprite and a Label in your Popup-Script");
            }
        }
        return false;
    }

    public static T OpenPopup<T>(T popupPrefab) where T : GUIBase {
        // Reuses an element of type T found through GameManager. Otherwise it instantiates one
        // under PopupRoot, deactivates it and adds it to GameManager.instance.GUIElements before
        // opening.
        var popupInstance = GameManager.GetGUIElement<T>();
        if (popupInstance == null) {
            popupInstance = NGUITools.AddChild(instance.PopupRoot.gameObject, popupPrefab.gameObject).GetComponent<T>();
            popupInstance.gameObject.SetActive(false);
            GameManager.instance.GUIElements.Add(popupInstance);
        }

        popupInstance.Open();

        return popupInstance;
    }

    public static T OpenPopup<T>(T popupPrefab, int layer) where T : GUIBase {
        var popupInstance = GameManager.GetGUIElement<T>();
        if (popupInstance == null) {
            popupInstance = NGUITools.AddChild(instance.PopupRoot.gameObject, popupPrefab.gameObject).GetComponent<T>();
            popupInstance.gameObject.SetActive(false);
            GameManager.instance.GUIElements.Add(popupInstance);
        }

        // A layer outside the Clickblocker array leaves the blocker untouched. Otherwise that
        // layer's sprite becomes the click blocker, and its tweener is appended to both tween
        // lists on every call, repeat opens included.
        if (layer >= 0 && layer < instance.Clickblocker.Length) {
            popupInstance.clickBlocker = instance.Clickblocker[layer].GetComponent<UISprite>();
            popupInstance.windowCloseTweens.Add(popupInstance.clickBlocker.GetComponent<UITweener>());
            popupInstance.windowOpenTweens.Add(popupInstance.clickBlocker.GetComponent<UITweener>());
        }

        popupInstance.Open();

        return popupInstance;
    }

    public class PopupButton {
        public string MethodName;
        public MonoBehaviour MethodTarget;
        public string Text;

        /// <summary>
        /// The defaults, a null target and an empty method name, make NewPopup turn this into a
        /// close button.
        /// </summary>
        public PopupButton(string text, MonoBehaviour methodTarget = null, string methodName = "") {
            Text = text;
            MethodTarget = methodTarget;
            MethodName = methodName;
        }

        /// <summary>
        /// Builds an NGUI delegate that calls MethodName on MethodTarget.
        /// </summary>
        public EventDelegate GetEventDelegate() {
            return new EventDelegate(MethodTarget, MethodName);
        }
    }
}
