/*
 * One face-down reward card. A click sends a turn request to FriendRewardManager. TurnCard marks
 * the card as turned, sets its icon and amount, and plays a flip animation when the object is
 * active. Reset puts a turned card back face down and turns its rotation tween and collider on
 * again.
 */
using System.Collections;
using UnityEngine;

public class GUIFriendRewardCardElement : MonoBehaviour
{
    [SerializeField]
    protected UISprite spriteBackground;
    [SerializeField]
    protected UISprite spriteIcon;
    [SerializeField]
    protected UILabel labelCount;
    [SerializeField]
    protected UIButtonRotation tweenRotation;
    /// <summary>
    /// Cached in Awake and used by Reset and the flip coroutine.
    /// </summary>
    private Transform trans { get; set; }
    
    public bool IsTurned { get; private set; }
    
    protected void Awake()
    {
        this.trans = this.transform;
    }

    protected virtual void OnClick()
    {
        FriendRewardManager.TurnCardRequest(this);
    }

    public void Reset()
    {
        if (this.IsTurned)
        {
            this.IsTurned = false;
            this.tweenRotation.enabled = true;
            this.GetComponent<Collider>().enabled = true;
            this.trans.localEulerAngles = new Vector3(0, 180f, 6f);
            this.spriteBackground.gameObject.SetActive(true);
        }
    }

    public void TurnCard(int itemID, int amount)
    {
        this.IsTurned = true;
        this.spriteIcon.spriteName = FriendRewardManager.GetIconNameFromRewardID(itemID);
        this.labelCount.text = amount.ToString();

        // On an inactive card the state and content are set, but no animation runs.
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(this.TurnCardCoroutine());
        }
    }

    protected IEnumerator TurnCardCoroutine()
    {
        // The timer starts at one second. Each frame removes 180 degrees per second from Y and 6
        // from Z, starting at (0, 180, 6), until the timer drops to 0.05 or below.
        float timer = 1;
        this.tweenRotation.enabled = false;
        this.GetComponent<Collider>().enabled = false;
        this.trans.localEulerAngles = new Vector3(0, 180f, 6f);

        yield return null;

        while (timer > 0.05)
        {
            timer -= Time.deltaTime;
            this.trans.localEulerAngles -= new Vector3(0, 180 * Time.deltaTime, 6 * Time.deltaTime);

            // At timer 0.51 about 0.49 seconds have passed, so Y is near 92 degrees. The card is
            // roughly edge-on there, which is when the back is hidden.
            if (this.spriteBackground.gameObject.activeSelf && timer <= 0.51)
            {
                this.spriteBackground.gameObject.SetActive(false);
            }

            yield return null;
        }

        // Snaps exactly to zero, because the frame-based steps stop short of it.
        this.trans.localEulerAngles = Vector3.zero;
    }
}
