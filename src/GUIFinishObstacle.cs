
/// <summary>
/// Offers to clear an obstacle at once for coins. Initialize stores the cost and building ID and
/// picks the ruin or normal description. OnClickAccelerate finishes the obstacle when the player's
/// coins are at least the cost, and otherwise opens the not-enough-currency window. The window
/// closes in both cases.
/// </summary>
public class GUIFinishObstacle : GUIBase
{
    [UnityEngine.SerializeField]
    private UILabel labelDiamondAmount;
    [UnityEngine.SerializeField]
    private UILabel labelDescription;

    public int ObstacleBuildingID;

    private int cost { get; set; }

    public void Initialize(int costDiamonds, bool isRuin, int obstacleBuildingID)
    {
        this.Open();
        this.ObstacleBuildingID = obstacleBuildingID;
        this.cost = costDiamonds;
        this.labelDiamondAmount.text = costDiamonds.ToString();
        this.labelDescription.text = TranslationManager.GetTranslation(isRuin ? "popup_finishObstacle_descRuin" : "popup_finishObstacle_desc");
    }

    public void OnClickAccelerate()
    {
        if (GameManager.Player.Coins >= this.cost)
        {
            ObstacleManager.InstantFinishObstacle();
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }

        this.Close();
    }
}
