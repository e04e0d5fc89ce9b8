/*
 * Plays a particle burst on demand: Blow shows the object and starts its particle system after a
 * delay, and Update hides it three seconds after that delay.
 */
using UnityEngine;

public class DolphinWaterStream : MonoBehaviour {
    
    private float deactivateTimer;
    
    void Start(){
	    gameObject.SetActive(false);
    }
    
    public void Blow(float delay){
        gameObject.SetActive(true);
        gameObject.GetComponent<ParticleSystem>().startDelay = delay;
        gameObject.GetComponent<ParticleSystem>().Play();
        // Example: delay 2 at Time.time 10 gives 15.
        deactivateTimer = Time.time + delay + 3;
    }
    
	void Update () {
        // Sets the world rotation every frame, overriding any parent rotation.
        gameObject.transform.eulerAngles = new Vector3(-90,0,0);
        // Zero means nothing is pending.
        if(deactivateTimer > 0 && deactivateTimer < Time.time){
            gameObject.SetActive(false);
            deactivateTimer = 0;
        }
	}
}
