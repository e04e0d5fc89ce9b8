/*
 * Hooks Unity's log stream to report problems. Errors go to NetworkRequests.LogError, limited to
 * one per two-minute window unless the message mentions payment. An exception is saved to
 * PlayerPrefs under "lastError" and triggers a return to the own farm, and the next Start sends
 * that saved exception. Log prepends text to an on-screen label through the static Instance, which
 * Awake sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class UIDebug : MonoBehaviour {
    public static UIDebug Instance;
    public UILabel LogLabel;
    public UILabel FPSLabel;
    public List<GameObject> DebugObjects;
    int updateTimes = 0;
    float time = 0f;
    float alreadyLoggedErrorTimer;
    bool alreadyLoggedError = false;
    Coroutine restartGameCoroutine = null;

    private void OnEnable() {
        this.restartGameCoroutine = null;

        // Removing before adding keeps exactly one subscription even if the component is enabled
        // repeatedly.
        Application.logMessageReceived -= ApplicationOnLogMessageReceived;
        Application.logMessageReceived += ApplicationOnLogMessageReceived;
    }

    void ApplicationOnLogMessageReceived(string condition, string stackTrace, LogType type) {
        // Nothing is handled while 15 or more popups are open.
        if (PopupManager.GetPopupsOpenCount() < 15) {
            if (type == LogType.Exception) {
                // do not log here as it may cause a recursion if Console.Log throws an Exception
                if (!this.alreadyLoggedError && this.restartGameCoroutine == null) {
                    PlayerPrefs.SetString("lastError", "EXCEPTION: " + condition + " || " + stackTrace);
                    PlayerPrefs.Save();
                    this.restartGameCoroutine = StartCoroutine(this.RestartGame());
                }
            } else if (type == LogType.Error && (!this.alreadyLoggedError || condition.ToLower().Contains("payment"))) {
                NetworkRequests.LogError("ERROR: " + condition + " || " + stackTrace);
                this.alreadyLoggedError = true;
                this.alreadyLoggedErrorTimer = 0f;
            }
        }
    }

    private void OnDisable() {
        Application.logMessageReceived -= ApplicationOnLogMessageReceived;
    }

    private void Start() {
        // Sends an exception persisted before the last restart, then marks the error slot as used,
        // so the next ordinary error in this window is not sent.
        if (PlayerPrefs.HasKey("lastError")) {
            NetworkRequests.LogError(PlayerPrefs.GetString("lastError", "undefined"));
            this.alreadyLoggedError = true;
            PlayerPrefs.DeleteKey("lastError");
        }
    }

    private IEnumerator RestartGame() {
        float timeout = Time.time + 3.5f;

        yield return new WaitForSeconds(0.5f);

        // Waits at least 0.5 s. The loop keeps polling only while "lastError" is absent, and never
        // beyond 3.5 s after the coroutine began.
        while (Time.time < timeout && !PlayerPrefs.HasKey("lastError")) {
            yield return new WaitForSeconds(0.5f);
        }

        GameManager.GoBackToOwnFarm();
        yield break;
    }

    public void OnClickOpenDevPanel() {

    }


    void Awake() {
        // Debug objects are destroyed on wake and again after loading via SetupDebugElements.
        foreach (GameObject d in DebugObjects)
            if (d != null)
                Destroy(d);

        Instance = this;

        GameManager.OnFinishedLoading -= this.SetupDebugElements;
        GameManager.OnFinishedLoading += this.SetupDebugElements;
    }

    public void SetupDebugElements() {
        if (this.DebugObjects == null || this.DebugObjects.Count == 0)
            return;
        foreach (GameObject d in DebugObjects)
            if (d != null)
                Destroy(d);
    }

    void FixedUpdate() {
        // Inside FixedUpdate, Time.deltaTime yields the fixed timestep, so this accumulates
        // elapsed time. After 120 s the next error may be reported again.
        this.alreadyLoggedErrorTimer += Time.deltaTime;

        if (this.alreadyLoggedErrorTimer > 120f) {
            this.alreadyLoggedErrorTimer = 0f;
            this.alreadyLoggedError = false;
        }
    }

    void ChangeActiveState() {
        if (this.LogLabel.gameObject.activeSelf) {
            this.LogLabel.gameObject.SetActive(false);
        } else {
            this.LogLabel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Joins the arguments with ", " and prepends the line, so the newest entry sits on top;
    /// Log("a", 3) adds "a, 3". Instance must already be set.
    /// </summary>
    public static void Log(params object[] objs) {
        string textString = string.Empty;
        for (int i = 0; i < objs.Length; ++i) {
            if (i == 0) {
                textString += objs[i].ToString();
            } else {
                textString += ", " + objs[i];
            }
        }
        Instance.LogLabel.text = textString + "\n" + Instance.LogLabel.text;
    }
}
