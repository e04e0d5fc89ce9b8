/*
 * Step that shows an optional indicator object while it is active and completes on production,
 * item, animal-training or finished-production checks. StartStep places an instance of
 * IndicatorPrefab under the tutorial arrow root, and EndStep destroys it. CheckCondition, keyed by
 * Id and Count, replaces the base aggregate, so the inherited Conditions array is never consulted.
 */
using System;
using Characters;
using UnityEngine;
#pragma warning disable 168
#pragma warning disable 219

namespace Circus.Tutorials
{
  internal class IndicatorStep : ConditionStep
  {
    public IndicatorStep.ConditionType Condition;
    public int Id;
    public int Count;
    [SerializeField]
    public GameObject IndicatorPrefab;
    /// <summary>
    /// The spawned instance, owned by this step and destroyed on EndStep.
    /// </summary>
    private GameObject _indicator;

    internal override void EndStep()
    {
      base.EndStep();
      if (this._indicator == null)
        return;
      UnityEngine.Object.Destroy(this._indicator);
    }

    internal override bool CheckCondition()
    {
      switch (this.Condition)
      {
        case IndicatorStep.ConditionType.Production:
          // Counts production entries for item Id, not quantities.
          return ProductionManager.Productions.FindAll(obj => obj.ItemID == this.Id).Count >= this.Count;
        case IndicatorStep.ConditionType.Items:
          ProductionManager.Item item = ProductionManager.Items.Find(i => i.ID == this.Id);
          if (item == null)
            return false;
          return item.Amount >= this.Count;
        case IndicatorStep.ConditionType.CanTrainAnimal:
          // Same stable lookup as AnimalCondition: first building of type Id, which must be a
          // BuildingStable with a known animal model.
          Building building = BuildingManager.Buildings.Find(b => b.Data.Type == this.Id);
          BuildingStable buildingStable = building as BuildingStable;
          if (buildingStable == null)
            return false;
          CircusCharacterModel characterModel = CircusCharacterManager.FindCharacterModel(buildingStable.AnimalViewId);
          if (characterModel == null)
            return false;
          return characterModel.TrainingValue >= characterModel.TrainingValueRequired;
        case IndicatorStep.ConditionType.ProductionsFinished:
          var productions = ProductionManager.Productions.FindAll(obj => obj.ItemID == this.Id);
          bool allFinished = true;
          // Every matching production must have Duration at or below zero. With Count 2, durations
          // 0 and 3 fail, and durations 0 and 0 pass; with no matches, only Count 0 passes.
          foreach (ProductionManager.Production production in productions)
            allFinished &= production.Duration <= 0f;
          return allFinished && ProductionManager.Productions.FindAll(obj => obj.ItemID == this.Id).Count >= this.Count;
        default:
          // Any unlisted condition value throws instead of returning false.
          throw new ArgumentOutOfRangeException();
      }
    }

    internal override void StartStep()
    {
      base.StartStep();
      if (this.IndicatorPrefab == null)
        return;
      this._indicator = UnityEngine.Object.Instantiate<GameObject>(this.IndicatorPrefab);
      // Setting transform.parent keeps the world position, so the prefab's local position is
      // copied over afterwards and the scale is reset to one.
      this._indicator.transform.parent = TutorialManager.ArrowRootTransform;
      this._indicator.transform.localPosition = this.IndicatorPrefab.transform.localPosition;
      this._indicator.transform.localScale = Vector3.one;
    }

    public enum ConditionType
    {
      Production,
      Items,
      CanTrainAnimal,
      ProductionsFinished,
    }
  }
}
