/// <summary>
/// Popup whose yes button opens the shop on the animals tab and closes itself.
/// </summary>
public class GUIEmptyStable : GUIBase
{
	public void OnClickYes()
	{
		ShopManager.Initialize(ShopManager.ShopTab.Animals);
		this.Close();
	}
}
