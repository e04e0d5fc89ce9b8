/*
 * A decoration cannon whose particle effects all start disabled. LightFuse and UnLightFuse toggle
 * fire and sparkles, and FireCanon enables and plays smoke and confetti. A pin click on a building
 * with a matching Decoration entry triggers the Animator's StartShow and starts a 15-second
 * cooldown, which Update counts down.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingCanonWithMouse : BuildingDecoration {

    public ParticleSystem Fire;
    public ParticleSystem Sparkles;
    public ParticleSystem Smoke;
    public ParticleSystem Confetti;

    private DecorationManager.Decoration decorationData;

    private float clickTimer;

    protected override void Awake() {
		base.Awake();

        if (Fire != null)
            Fire.gameObject.SetActive(false);
        if (Sparkles != null)
            Sparkles.gameObject.SetActive(false);
        if (Smoke != null)
            Smoke.gameObject.SetActive(false);
        if (Confetti != null)
            Confetti.gameObject.SetActive(false);
	}

    public void LightFuse()
    {
        if (Fire != null)
            Fire.gameObject.SetActive(true);
        if (Sparkles != null)
            Sparkles.gameObject.SetActive(true);
    }

    public void UnLightFuse()
    {
        if (Fire != null)
            Fire.gameObject.SetActive(false);
        if (Sparkles != null)
            Sparkles.gameObject.SetActive(false);
    }

    public void FireCanon()
    {
        if (Smoke != null)
        {
            Smoke.gameObject.SetActive(true);
            Smoke.Play();
        }
        if (Confetti != null)
        {
            Confetti.gameObject.SetActive(true);
            Confetti.Play();
        }
    }

    public override void ClickAction(bool overPin) {
        // Without a decoration record for this building's ID, the click returns early and skips
        // even the base click.
        decorationData = DecorationManager.Decorations.Find(obj => obj.BuildingID == Data.ID.GetValueOrDefault() && Data.ID != null);

        if (decorationData == null)
            return;

        GameManager.LastSelectedTransform = this.transform;
        
        if (overPin && clickTimer <= 0f)
        {
            // The key combines the prefix with this building's ID, so each cannon keeps its own
            // stored value.
            PlayerPrefs.SetFloat("Deco_UpdatePlayerDataDelay" + Data.ID, 13);
            this.GetComponent<Animator>().SetTrigger("StartShow");
            // Example: after a show starts at time 0, further pin clicks before roughly 15 seconds
            // only log.
            clickTimer = 15;
        }
        else if (overPin)
            Debug.Log("...not yet...");
        
        base.ClickAction(overPin);
    }
    private void Update()
    {
        // The timer keeps falling below zero between shows, and any value at or below zero allows
        // the next show.
        clickTimer -= Time.deltaTime;
    }
}
