using System.Collections;
using UnityEngine;

/// <summary>
/// One gift of an opened calendar door: icon and amount. It stays hidden until FadeIn and
/// removes itself after its collect animation.
/// </summary>
public class GUIAdventCalendarItem : MonoBehaviour
{
    [SerializeField]
    UISprite spriteIcon;

    [SerializeField]
    UILabel labelAmount;

    [SerializeField]
    UITweener[] fadeInTweens;

    [SerializeField]
    UITweener[] collectTweens;

    /// <summary>
    /// True for the structure gift, after which the calendar reloads the gift list.
    /// </summary>
    public bool WasStructure { get; private set; }

    /// <summary>
    /// An amount below zero hides the count, as for the structure gift.
    /// </summary>
    public void Initialize(string iconName, int amount, bool wasStructure)
    {
        WasStructure = wasStructure;
        spriteIcon.spriteName = iconName;

        labelAmount.gameObject.SetActive(amount >= 0);
        if (amount >= 0)
        {
            labelAmount.text = amount.ToString();
        }

        transform.localScale = Vector3.one;

        // Every fade-in tween is put at its start so the gift is not seen before FadeIn.
        foreach (UITweener tween in fadeInTweens)
        {
            tween.enabled = false;
            tween.ResetToBeginning();
        }
    }

    public void FadeIn()
    {
        foreach (UITweener tween in fadeInTweens)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    /// <summary>
    /// Plays the collect animation and destroys the gift when the longest tween has ended; the
    /// calendar waits for that before it closes the overlay.
    /// </summary>
    public void Collect()
    {
        if (!gameObject.activeInHierarchy)
        {
            Destroy(gameObject);
            return;
        }

        StartCoroutine(CollectCoroutine());
    }

    IEnumerator CollectCoroutine()
    {
        float longest = 0f;
        foreach (UITweener tween in collectTweens)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
            longest = Mathf.Max(longest, tween.delay + tween.duration);
        }

        yield return new WaitForSeconds(longest);

        Destroy(gameObject);
    }
}
