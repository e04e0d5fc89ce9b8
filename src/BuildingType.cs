/// <summary>
/// Building type IDs (BuildingManager.BuildingData.Type) the client treats specially, as the
/// server numbers them.
/// </summary>
public static class BuildingType
{
    public const int TreeCherry = 45;
    public const int TreeApple = 46;
    public const int TreeLemon = 47;
    public const int TreeOrange = 48;
}
