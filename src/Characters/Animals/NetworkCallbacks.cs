/*
 * Turns a stable's loaded animal record into a scene animal: a model is built from the record and
 * the stable, bound, updated from the record, and given a view whose id is stored on the stable.
 */
using System;
using UnityEngine;

using JsonObject = JsonWorkaround.JsonObject;

namespace Characters.Animals
{
    public class NetworkCallbacks : CircusCharacterNetworkCallbacks
    {
        public static void OnAnimalLoaded(JsonObject data, BuildingStable stable)
        {
            // A nonzero view id means the animal already exists, so repeated loads do nothing.
            if (stable.AnimalViewId != 0)
            {
                return;
            }

            try
            {
                var animalName = data.GetString("name");

                var model = new AnimalModel(animalName)
                            {
                                Type = stable.AnimalId,
                                UniqueBuildingId = stable.Data.ID.Value,
                                StructureType = stable.Data.Type
                            };
                AnimalManager.BindModel(model);

                CircusCharacterManager.UpdateModel(data, stable.Data.ID.Value);

                int animalViewID = AnimalManager.InstantiateView(model, stable);

                stable.AnimalViewId = animalViewID;
            }
            catch (Exception ex)
            {
                // A failure before the id is stored is only logged, and the stable's view id stays
                // 0.
                Debug.LogWarning(ex.Message);
            }
        }
    }
}
