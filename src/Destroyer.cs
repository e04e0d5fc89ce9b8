/*
 * Destroys its GameObject once lifespan seconds of unpaused frame time have passed; Initialize
 * restarts the countdown and unpauses it.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour
{
    [SerializeField]
    private float lifespan;

    public bool Paused;

    public void Initialize(float time)
    {
        this.lifespan = time;
        this.Paused = false;
    }

    private void Update()
    {
        if (this.Paused)
        {
            return;
        }
        this.lifespan -= Time.deltaTime;
        // A lifespan of zero or less destroys the object on the next unpaused Update.
        if (this.lifespan <= 0f)
        {
            this.DestroyObject();
        }
    }

    public void DestroyObject()
    {
        Destroy(base.gameObject);
    }
}
