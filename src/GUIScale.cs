/*
 * Scale ratio is the first UI root's manual height over 800; 1200 gives 1.5.
 */
using UnityEngine;

public class GUIScale : MonoBehaviour 
{
    public static float ScaleRatio
    {
        get
        {
            return (float)UIRoot.list[0].manualHeight / 800f;
        }
    }
    
    private void Awake()
	{
	}
}
