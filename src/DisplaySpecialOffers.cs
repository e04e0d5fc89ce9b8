/*
 * Fades one offer widget in and out through static calls on the instance stored in Awake, so Show
 * and Hide need Awake to have run first. Hide can schedule a reappearance, which Update counts
 * down in frame time before it calls Show.
 */
using UnityEngine;

public class DisplaySpecialOffers : MonoBehaviour
{
    private static DisplaySpecialOffers instance;
    [SerializeField] private TweenAlpha fadeInTween;
	[SerializeField] private TweenAlpha fadeOutTween;
    private float reAppearTimer;

	

    public static void Hide(float delay = 0, float showAgainTimer = 0)
    {
        instance.fadeInTween.enabled = false;

		instance.reAppearTimer = showAgainTimer;
		instance.fadeOutTween.delay = delay;
		instance.fadeOutTween.from = instance.GetComponent<UIWidget>().alpha;
		instance.fadeOutTween.ResetToBeginning ();
        instance.fadeOutTween.PlayForward();
    }

    public static void Show(float delay = 0)
    {
		// A positive delay only schedules the fade-in, which Update performs later.
		if (delay > 0) {
			instance.reAppearTimer = delay;
		} else {
		instance.fadeOutTween.enabled = false;
		instance.fadeInTween.ResetToBeginning();
        instance.fadeInTween.PlayForward();
		}
    }

	void Awake(){
		instance = this;
	}

    void Update() 
    {
        if (this.reAppearTimer > 0f)
        {
            this.reAppearTimer -= Time.deltaTime;
            if (this.reAppearTimer <= 0f)
            {
                Show();
            }
        }
    }
}
