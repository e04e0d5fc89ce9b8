/*
 * Handles server replies to the character requests sent from CircusCharacterNetworkRequests.
 * Handlers turn the reply into a JSON object, check for a "warning" key, and pass the "inhabitant"
 * record to CircusCharacterManager, keyed by its "uniqueID". Several also hand the whole reply to
 * NetworkCallbacks.UpdateRepeatingData. GetInhabitantFromResponse is the shared extraction step
 * and yields null for an empty reply or one with a warning. OnLoadCharConfig works differently: it
 * rebuilds the per-structure action table held in CircusCharacterModel.AllActions.
 */
using System;
using System.Collections.Generic;

using Characters.Balloons;
using UnityEngine;

using JsonArray = JsonWorkaround.JsonArray;
using JsonObject = JsonWorkaround.JsonObject;

namespace Characters
{
    public abstract class CircusCharacterNetworkCallbacks
    {
        /// <summary>
        /// The window has set the new name already; the record in the reply confirms it. A refused
        /// name ("warning") is told to the player and the record brings the old name back.
        /// </summary>
        public static void OnChangedName(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            if (data == null)
            {
                return;
            }

            if (data.ContainsKey("warning"))
            {
                PopupManager.NewPopup(TranslationManager.GetTranslation("warning_" + data.GetString("warning")), TranslationManager.GetTranslation("Okay"));
            }

            var inhabitant = data.GetObject("inhabitant");
            if (inhabitant != null)
            {
                // uniqueID is read with .Value, so a record without it throws, and nothing here
                // catches that.
                CircusCharacterManager.UpdateModel(inhabitant, inhabitant.GetInt("uniqueID").Value);
            }
        }

        public static void OnDoCharacterAction(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            if (data == null)
            {
                return;
            }

            // Only the "last crop" warning stops processing; any other warning falls through and
            // the reply is applied as usual.
            if (data.ContainsKey("warning") && string.Equals(data.GetString("warning"), "last crop"))
            {
                CircusCharacterManager.LastCrop();
                return;
            }

            // A failure in any step is logged and the steps after it are skipped, so coins may be
            // updated while experience is not.
            try
            {
                var character = data.GetObject("inhabitant");
                if (data.ContainsKey("coins"))
                {
                    GameManager.SetCoins((int)data.GetInt("coins"));
                }

                if (data.ContainsKey("points"))
                {
                    NetworkCallbacks.SetExperience(data);

                    // Unlocks are only applied when the reply also gives points.
                    if (data.ContainsKey("unlocks"))
                    {
                        NetworkCallbacks.UnlockItems(data);
                    }
                }

                // A reply without "points" gave no experience, so the player's own total is passed.
                CircusCharacterManager.OnCharacterAction(character, data.GetInt("points") ?? GameManager.Player.Experience, data.GetInt("visitors"));

                NetworkCallbacks.HandleItemChanges(data);
                NetworkCallbacks.UpdateRepeatingData(data, levelUpProgress: true, level: true, popUpdates: false);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex.Message);
            }
        }

        /// <summary>
        /// Parses the reply itself, separately from the caller's own ToObject call. A warning is
        /// logged and gives null, as does an empty reply, so callers that use the result must allow
        /// for null.
        /// </summary>
        protected static JsonObject GetInhabitantFromResponse(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            if (data == null)
            {
                return null;
            }

            if (data.ContainsKey("warning"))
            {
                Debug.LogWarning(data.GetString("warning"));
                return null;
            }

            var character = data.GetObject("inhabitant");
            return character;
        }

        public static void OnLoadCharConfig(JsonObject data)
        {
            // The table is replaced on every call, so actions from an earlier config are dropped
            // rather than merged.
            CircusCharacterModel.AllActions = new Dictionary<int, List<CharacterAction>>();

            // The typed foreach casts every value to JsonObject, so a value of another kind
            // throws. Every field is read with .Value, so a missing field throws as well. Either
            // way the table is left partly filled, because nothing here catches the error.
            foreach (JsonObject obj in data.Values)
            {
                var item = obj;
                var itemId = item.GetInt("item").Value;

                // List.Find gives null when no production item has this id, so an action may end
                // up with no Item.
                var productionItem = ProductionManager.Items.Find(i => i.ID == itemId);

                var action = new CharacterAction
                {
                    Happiness = item.GetInt("happiness").Value,
                    Time = (float)item.GetDouble("time").Value,
                    Popularity = item.GetInt("popularity").Value,
                    CharAction = item.GetInt("action").Value,
                    StructureId = item.GetInt("structure_id").Value,
                    Points = item.GetInt("points").Value,
                    Money = item.GetInt("money").Value,
                    PlayerLevel = item.GetInt("inhabitant_level").Value,
                    Item = productionItem,
                    Id = item.GetInt("id").Value
                };

                // Actions are grouped by structure id in config order: two entries with
                // structure_id 7 end up together in AllActions[7].
                if (CircusCharacterModel.AllActions.ContainsKey(action.StructureId))
                {
                    CircusCharacterModel.AllActions[action.StructureId].Add(action);
                }
                else
                {
                    var l = new List<CharacterAction>();

                    l.Add(action);

                    if (!CircusCharacterModel.AllActions.ContainsKey(action.StructureId))
                    {
                        CircusCharacterModel.AllActions.Add(action.StructureId, l);
                    }
                }
            }
        }

        public static void OnSuperTrain(JsonWorkaround.IJsonResult response)
        {
            // Super-training replies go through the finished-training handler unchanged.
            OnCompleteTraining(response);
        }

        public static void OnSkipCooldown(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();

            if (data.ContainsKey("inhabitant"))
            {
                // A warning in the reply makes this null.
                var inhabitant = GetInhabitantFromResponse(response);
                if (inhabitant != null)
                    CircusCharacterManager.UpdateModel(inhabitant, inhabitant.GetInt("uniqueID").Value);
            }

            // Repeating data is applied whether or not the reply carried an inhabitant.
            NetworkCallbacks.UpdateRepeatingData(data, levelUpProgress: true, level: true, popUpdates: true);
        }

        public static void OnGetSkipCooldownCost(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();

            // Without the price key, the button is left untouched.
            if (data.ContainsKey("skipCooldownPrice"))
            {
                GameManager.GetGUIElement<GUICharacterSkipCooldown>().EnableButton((int)data.GetInt("skipCooldownPrice"));
            }
        }

        public static void OnGetSuperTrainingCost(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();

            if (data.ContainsKey("superTrainingCoins"))
            {
                GameManager.GetGUIElement<GUITrainCharacterMessage>().EnableButton((int)data.GetInt("superTrainingCoins"));
            }
        }

        public static void OnTrainCharacter(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            // On a warning this is null and is still passed on. Money and coins are then read with
            // .Value, so both keys must be present or this throws after training has been started.
            var inhabitant = GetInhabitantFromResponse(response);

            CircusCharacterManager.OnCharacterTrainingStarted(inhabitant);

            GameManager.SetMoney(data.GetInt("money").Value);
            GameManager.SetCoins(data.GetInt("coins").Value);
        }

        public static void OnCompleteTraining(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            // Repeating data is applied before the inhabitant is updated, so a reply with a
            // warning still applies it.
            NetworkCallbacks.UpdateRepeatingData(data, levelUpProgress: true, level: true, popUpdates: true);

            var character = GetInhabitantFromResponse(response);
            if (character != null)
            {
                CircusCharacterManager.UpdateModel(character, character.GetInt("uniqueID").Value);
            }

            // The top-level uniqueID is looked up as a building, separate from the inhabitant's
            // own uniqueID. A missing building ends the handler; otherwise a "model" value sets
            // the building's ExpansionLevel.
            var building = BuildingManager.GetBuilding(data.GetInt("uniqueID").Value);

            if (building == null)
            {
                return;
            }

            var model = data.GetInt("model");
            if (model != null)
            {
                building.ExpansionLevel = (int)model;
            }
        }

        public static void OpenInstantFinishTrainingPopup(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            // This is null on a warning and is passed on as is; coinPrice must be present in the
            // reply.
            var inhabitant = GetInhabitantFromResponse(response);

            CircusCharacterManager.OnOpenInstantTrainPopup(inhabitant, data.GetInt("coinPrice").Value);
        }

        public static void OnInstantFinishTraining(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            var inhabitant = GetInhabitantFromResponse(response);

            // Without an inhabitant that carries uniqueID, nothing is applied, not even repeating
            // data.
            if (inhabitant != null && inhabitant.ContainsKey("uniqueID"))
            {
                CircusCharacterManager.UpdateModel(inhabitant, inhabitant.GetInt("uniqueID").Value);

                NetworkCallbacks.UpdateRepeatingData(data, levelUpProgress: true, level: true, popUpdates: true);

                // Model and view are looked up again after the update, by the same id.
                var model = CircusCharacterManager.FindCharacterModel(inhabitant.GetInt("uniqueID").Value);
                var view = CircusCharacterManager.FindCharacterView(inhabitant.GetInt("uniqueID").Value);

                if (model != null && view != null)
                {
                    // ArtistManager gets the view through an as cast, which is null if the view is
                    // not an ArtistView. Animals get the view unchanged, and other model types get
                    // no completion step.
                    if (model is Artists.ArtistModel)
                    {
                        Artists.ArtistManager.CompleteTraining(view as Artists.ArtistView);
                    }
                    else if (model is Animals.AnimalModel)
                    {
                        Animals.AnimalManager.CompleteTraining(view);
                    }
                }
            }
        }

        public static void OnGetRecipeCoinPrice(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            CircusCharacterManager.OnOpenDoActionWithPremiumPopup(data.GetInt("itemCoinPrice").Value);
        }

        public static void OnCreateHappinessbonus(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            // The view is looked up before the warning check, so uniqueID is needed even in a
            // reply with a warning; the warning text is shown untranslated.
            var view = CircusCharacterManager.FindCharacterView(data.GetInt("uniqueID").Value);

            if (data.ContainsKey("warning"))
            {
                PopupManager.NewPopup(data.GetString("warning"), "OK");
                return;
            }

            if (data.ContainsKey("inhabitantBonus"))
            {
                // If no view was found, reading its position throws here.
                BalloonManager.SpawnBalloons(view.transform.position, data.GetArray("inhabitantBonus"), data.GetInt("uniqueID").Value);
            }
            else
            {
                Debug.LogWarning("no bonus");
            }
        }

        public static void OnCollectBonus(JsonWorkaround.IJsonResult response)
        {
            var data = response.ToObject();
            // The balloon manager is told of the collection before the reply's contents are looked
            // at.
            BalloonManager.OnCollectCallback();

            NetworkCallbacks.UpdateRepeatingData(data, true, true, true);

            if (data.ContainsKey("itemChanges"))
            {
                NetworkCallbacks.AddItems(data.GetArray("itemChanges"), true, null);
            }
        }

        public static void OnInstantActionCoinPrice(JsonWorkaround.IJsonResult callback)
        {
            var data = callback.ToObject();
            // getEnableActionPrice is read with .Value, so a reply without it throws.
            CircusCharacterManager.OnOpenResetAction(data.GetInt("getEnableActionPrice").Value);
        }

        public static void OnResetAction(JsonWorkaround.IJsonResult callback)
        {
            var data = callback.ToObject();

            // Repeating data is applied first, so a reply with a warning still updates totals
            // while the inhabitant is left unchanged.
            NetworkCallbacks.UpdateRepeatingData(data, true, true, true);

            var inhabitant = GetInhabitantFromResponse(callback);
            if (inhabitant != null)
                CircusCharacterManager.UpdateModel(inhabitant, inhabitant.GetInt("uniqueID").Value);
        }
    }
}
