/// <summary>
/// Fixed values shared with the game server.
/// </summary>
public static class Constants
{
    public static class Buildings
    {
        /// <summary>
        /// Building type IDs (BuildingManager.BuildingData.Type) of the two storage buildings, whose
        /// upgrades raise a capacity: the depot (silo) and the production storage (shelter).
        /// </summary>
        public static class Types
        {
            public const int Depot = 2;
            public const int Production = 3;
        }
    }
}
