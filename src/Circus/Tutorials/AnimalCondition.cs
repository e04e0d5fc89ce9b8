/*
 * Tutorial input step that waits on the state of the animal kept in a stable building. The stable
 * is the first building whose Data.Type equals Id. Its AnimalViewId leads to a
 * CircusCharacterModel, and CheckCondition tests that model's training data or level as Condition
 * selects. When Animate is set, StartStep also highlights the stable.
 */
using System;
using Characters;
using UnityEngine;
#pragma warning disable 168
#pragma warning disable 219

namespace Circus.Tutorials
{
  internal class AnimalCondition : InputStep
  {
    /// <summary>
    /// Selects the test CheckCondition runs; Level is read only by AnimalHasLevel.
    /// </summary>
    public AnimalCondition.ConditionType Condition;
    public int Id;
    public int Level;
    public bool Animate;

    internal override void StartStep()
    {
      base.StartStep();
      if (!this.Animate)
        return;
      Building building = BuildingManager.Buildings.Find((Predicate<Building>) (b => b.Data.Type == this.Id));
      BuildingStable buildingStable = building as BuildingStable;
      if (buildingStable == null)
        return;
      // Player ID parity picks the highlight: ID 42 gets an arrow, while ID 43 gets particle
      // effects plus an animation.
      if (GameManager.Player.ID % 2 == 0)
      {
        this.AttachArrow(buildingStable.gameObject);
      }
      else
      {
        this.AttachParticleFX(buildingStable.gameObject);
        this.AttachAnimation(buildingStable.gameObject);
      }
    }

    internal override bool CheckCondition()
    {
      Building building = BuildingManager.Buildings.Find((Predicate<Building>) (b => b.Data.Type == this.Id));
      BuildingStable buildingStable = building as BuildingStable;
      // A missing stable or character model fails every condition, HasAnimal included.
      if (buildingStable == null)
        return false;
      CircusCharacterModel characterModel = CircusCharacterManager.FindCharacterModel(buildingStable.AnimalViewId);
      if (characterModel == null)
        return false;
      switch (this.Condition)
      {
        case AnimalCondition.ConditionType.HasAnimal:
          // The building is already known to be non-null here, so this only requires construction
          // to be over.
          return building != null && !building.UnderConstruction;
        case AnimalCondition.ConditionType.CanTrainAnimal:
          return characterModel.TrainingValue >= characterModel.TrainingValueRequired;
        case AnimalCondition.ConditionType.InTraining:
          return characterModel.ModelTrainingState == CircusCharacterModel.TrainingState.InTraining;
        case AnimalCondition.ConditionType.TrainingReady:
          return characterModel.ModelTrainingState == CircusCharacterModel.TrainingState.Ready;
        case AnimalCondition.ConditionType.AnimalHasLevel:
          // Reached or exceeded: with Level 3, an animal at level 3 or 4 passes.
          return characterModel.Level >= this.Level;
        default:
          return false;
      }
    }

    public enum ConditionType
    {
      HasAnimal,
      CanTrainAnimal,
      InTraining,
      TrainingReady,
      AnimalHasLevel,
    }
  }
}
