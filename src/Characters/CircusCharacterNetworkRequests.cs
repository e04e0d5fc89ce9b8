/*
 * Sends the character requests. Every method builds a JsonTable holding the player's "ssid" from
 * GameManager.TestuserID plus ids, and queues it with NetworkManager.AddRequest under a "care__"
 * command. It also names the CircusCharacterNetworkCallbacks handler for the reply and the Similar
 * cancel check. Nothing is returned, and results reach the game only through those handlers.
 * Depending on the method, "uniqueID" is filled from a model's Id or from an id argument.
 */
using JsonTable = JsonWorkaround.JsonTable;

namespace Characters
{
    public abstract class CircusCharacterNetworkRequests
    {
        /// <summary>
        /// The name is sent as given, with no check made here.
        /// </summary>
        public static void ChangeCharName(string newName, int id)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", id
                },
                {
                    "name", newName
                }
            };

            NetworkManager.AddRequest("care__renameInhabitant",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnChangedName,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Sends only model.Id. OnSkipCooldown applies the returned inhabitant and totals, and logs
        /// the warning instead if the server refuses.
        /// </summary>
        public static void SkipCooldown(CircusCharacterModel model)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                }
            };

            NetworkManager.AddRequest("care__skipCooldown",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnSkipCooldown,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Asks for the price only; OnGetSkipCooldownCost enables the skip-cooldown button with it.
        /// </summary>
        public static void GetSkipCooldownCost(CircusCharacterModel model)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                }
            };

            NetworkManager.AddRequest("care__getSkipCooldownPrice",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnGetSkipCooldownCost,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// This is a price query for super training; its reply enables the button in the training
        /// message window.
        /// </summary>
        public static void GetSuperTrainingCost(CircusCharacterModel model)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                }
            };

            NetworkManager.AddRequest("care__getSuperTrainingCost",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnGetSuperTrainingCost,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// The reply is handled exactly as a completed training, through OnSuperTrain.
        /// </summary>
        public static void SuperTrain(CircusCharacterModel model)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                }
            };

            NetworkManager.AddRequest("care__superTraining",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnSuperTrain,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Here uniqueID is the building's id passed in, not a model's. withPremium becomes
        /// "coins": 1, otherwise 0. TrainCharacter uses the same care__doAction command with a
        /// different handler.
        /// </summary>
        public static void DoCharacterAction(CharacterAction action, int buildingUid, bool withPremium = false)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", buildingUid
                },
                {
                    "recipeID", action.Id
                },
                {
                    "coins", withPremium ? 1 : 0
                }
            };

            NetworkManager.AddRequest("care__doAction",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnDoCharacterAction,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Training is sent as an ordinary care__doAction with the model's NextTrainRecipe as the
        /// recipe. Its reply goes to OnTrainCharacter, which starts the training and sets money and
        /// coins.
        /// </summary>
        public static void TrainCharacter(CircusCharacterModel model, bool withPremium = false)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                },
                {
                    "recipeID", model.NextTrainRecipe
                },
                {
                    "coins", withPremium ? 1 : 0
                }
            };

            NetworkManager.AddRequest("care__doAction",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnTrainCharacter,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// The reply refreshes totals, the inhabitant and possibly the building's expansion level.
        /// </summary>
        public static void CompleteTraining(CircusCharacterModel model)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                }
            };

            NetworkManager.AddRequest("care__finishTraining",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnCompleteTraining,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Fetches the coin price; the callback of the same name opens the popup with it.
        /// </summary>
        public static void OpenInstantFinishTrainingPopup(CircusCharacterModel model)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                }
            };

            NetworkManager.AddRequest("care__instantTrainingPrice",
                                      data,
                                      CircusCharacterNetworkCallbacks.OpenInstantFinishTrainingPopup,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// The reply runs the artist or animal completion step once the inhabitant has been
        /// updated.
        /// </summary>
        public static void InstantFinishTraining(CircusCharacterModel model)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", model.Id
                }
            };

            NetworkManager.AddRequest("care__instantTrain",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnInstantFinishTraining,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Argument order is character id, then recipe id. The reply opens the premium action popup
        /// with the item's coin price.
        /// </summary>
        public static void GetRecipeCoinPrice(int characterId, int recipeId)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", characterId
                },
                {
                    "recipeID", recipeId
                }
            };

            NetworkManager.AddRequest("care__getRecipeCoinsPrice",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnGetRecipeCoinPrice,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// The building id goes out as uniqueID, and balloons are spawned from the reply's
        /// inhabitantBonus list.
        /// </summary>
        public static void CreateHappinessBonus(int buildingId)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", buildingId
                }
            };

            NetworkManager.AddRequest("care__createBonus",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnCreateHappinessbonus,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Argument order is balloon id first, building id second, sent as bonusID and uniqueID.
        /// The reply first notifies the balloon manager, then applies totals and item changes.
        /// </summary>
        public static void CollectBonus(int balloonId, int buildingId)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "uniqueID", buildingId
                },
                {
                    "bonusID", balloonId
                }
            };

            NetworkManager.AddRequest("care__receiveBonus",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnCollectBonus,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Argument order is action id, then unique id, the reverse of GetRecipeCoinPrice. The
        /// reply only delivers a price for OnOpenResetAction.
        /// </summary>
        public static void GetInstantActionPrice(int actionId, int uniqueId)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "recipeID", actionId
                },
                {
                    "uniqueID", uniqueId
                }
            };

            NetworkManager.AddRequest("care__getEnableActionPrice",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnInstantActionCoinPrice,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }

        /// <summary>
        /// Uses the same payload as GetInstantActionPrice but a different command. This one
        /// performs the reset, and its reply updates totals and the inhabitant.
        /// </summary>
        public static void ResetCharacterAction(int actionId, int uniqueId)
        {
            JsonTable data = new JsonTable
            {
                {
                    "ssid", GameManager.TestuserID
                },
                {
                    "recipeID", actionId
                },
                {
                    "uniqueID", uniqueId
                }
            };

            NetworkManager.AddRequest("care__enableAction",
                                      data,
                                      CircusCharacterNetworkCallbacks.OnResetAction,
                                      NetworkManager.RequestCancelCheckTypes.Similar);
        }
    }
}
