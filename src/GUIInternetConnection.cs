/*
 * Shows the spinner sprite while NetworkManager.RequestInProgress is set and hides it otherwise,
 * rotating it around Z at 360 degrees per second only while ServerInProgress is also set.
 */
using UnityEngine;

public class GUIInternetConnection : MonoBehaviour
{
	[SerializeField]
	private GameObject spriteRequestInProgress;

	private void Update()
	{
		if (NetworkManager.RequestInProgress)
		{
			if (!this.spriteRequestInProgress.activeSelf)
			{
				this.spriteRequestInProgress.SetActive(true);
			}
			if (NetworkManager.ServerInProgress)
			{
				this.spriteRequestInProgress.transform.eulerAngles += new Vector3(0f, 0f, 360f * Time.deltaTime);
			}
		}
		else if (this.spriteRequestInProgress.activeSelf)
		{
			this.spriteRequestInProgress.SetActive(false);
		}
	}
}
