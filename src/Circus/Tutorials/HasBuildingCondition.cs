/*
 * Step that checks the build state of the first building whose Data.Type equals BuildingID.
 * HasBuilding only needs that building to exist; the other two cases read its
 * Data.UnderConstruction flag.
 */
using System;

namespace Circus.Tutorials
{
  internal class HasBuildingCondition : ConditionStep
  {
    public HasBuildingCondition.ConditionType Condition;
    public int BuildingID;

    internal override bool CheckCondition()
    {
      Building building = BuildingManager.Buildings.Find((Predicate<Building>) (b => b.Data.Type == this.BuildingID));
      // Without a matching building every case fails, BuildingUnderConstruction included.
      if (building == null)
        return false;
      switch (this.Condition)
      {
        case HasBuildingCondition.ConditionType.BuildingFinished:
          return !building.Data.UnderConstruction;
        case HasBuildingCondition.ConditionType.BuildingUnderConstruction:
          return building.Data.UnderConstruction;
        case HasBuildingCondition.ConditionType.HasBuilding:
          return true;
        default:
          return false;
      }
    }

    public enum ConditionType
    {
      HasBuilding,
      BuildingUnderConstruction,
      BuildingFinished,
    }
  }
}
