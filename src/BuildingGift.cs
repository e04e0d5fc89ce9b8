/*
 * Gives gift objects a random delay of up to 2 seconds and starts the looping wobble tween.
 */
using UnityEngine;

public class BuildingGift : Building 
{
    public int GiftID { get; set; }

    void Start()
    {
        GetComponent<TweenScale>().delay = Random.value * 2.0f;

        PlayLoopTween();
    }
}
