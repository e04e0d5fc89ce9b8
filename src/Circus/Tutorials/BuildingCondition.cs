/*
 * Tutorial check on the first building whose Data.Type equals BuildingId, testing its existence,
 * construction state or level against Value, with optional inversion.
 */
using System;
namespace Circus.Tutorials
{
    [Serializable]
    class BuildingCondition : TutorialCondition
    {
        internal enum ConditionType
        {
            HasBuilding,
            BuildingIsLevel,
            BuildingHasLevel,
            AmountOfBuildings,
            BuildingUnderConstruction,
            BuildingFinished
        }

        [UnityEngine.SerializeField]
        internal ConditionType Condition;

        [UnityEngine.SerializeField]
        internal int BuildingId;

        [UnityEngine.SerializeField]
        internal int Value;

        /// <summary>
        /// Result returned when no building matches; it is returned as is, without Inverted
        /// applied.
        /// </summary>
        [UnityEngine.SerializeField]
        private bool _trueIfBuildingNotFound;

        public bool Inverted;

        internal override bool CheckCondition()
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == BuildingId);

            bool condition = false;

            if (building == null)
            {
                return _trueIfBuildingNotFound;
            }

            // Any Condition without a case here evaluates to false before Inverted is applied.
            // With Level 3 and Value 2, BuildingHasLevel gives true and BuildingIsLevel gives
            // false.
            switch (Condition)
            {
                case ConditionType.BuildingFinished:
                    condition = !(building.Data.UnderConstruction);
                    break;
                case ConditionType.BuildingUnderConstruction:
                    condition = building.Data.UnderConstruction;
                    break;
                case ConditionType.HasBuilding:
                    condition = true;
                    break;
                case ConditionType.BuildingIsLevel:
                    condition = building.Data.Level == Value;
                    break;
                case ConditionType.BuildingHasLevel:
                    condition = building.Data.Level >= Value;
                    break;
            }

            return Inverted ? !condition : condition;
        }
    }
}
