/*
 * Info display that shows either its training sprite or its cooldown sprite, never both, as
 * EnableCooldown chooses.
 */
using UnityEngine;

public class UICharacterTrainingDisplay : UIObjectInfoDisplay
{
	[SerializeField]
	private GameObject spriteTrain;

	[SerializeField]
	private GameObject spriteCooldown;

	public void EnableCooldown(bool cooldownActive)
	{
		spriteTrain.SetActive(!cooldownActive);
		spriteCooldown.SetActive(cooldownActive);
	}
}
