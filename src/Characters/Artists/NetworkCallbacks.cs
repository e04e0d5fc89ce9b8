/*
 * Turns a trailer's loaded artist record into a scene artist: a model is built from the record and
 * the trailer, bound, updated from the record, and given a view whose id the trailer keeps.
 */
using System;
using UnityEngine;
using JsonObject = JsonWorkaround.JsonObject;

namespace Characters.Artists
{
    public class NetworkCallbacks : CircusCharacterNetworkCallbacks
    {
        public static void OnArtistLoaded(JsonObject data, BuildingTrailer trailer)
        {
            // A nonzero view id means the artist already exists, so the load is skipped.
            if (trailer.ArtistViewId != 0)
            {
                return;
            }

            try
            {
                var artistName = data.GetString("name");

                var model = new ArtistModel(artistName)
                            {
                                Type = trailer.ArtistId,
                                UniqueBuildingId = trailer.Data.ID.Value,
                                IsFriend = !trailer.IsEnabled,
                                StructureType = trailer.Data.Type
                            };

                ArtistManager.BindModel(model);

                CircusCharacterManager.UpdateModel(data, trailer.Data.ID.Value);

                int artistViewID = ArtistManager.InstantiateView(model, trailer);

                trailer.ArtistViewId = artistViewID;
            }
            catch (Exception ex)
            {
                // A failure before the id is stored is only logged, and the trailer's view id
                // stays 0.
                Debug.LogWarning(ex.Message);
            }
        }
    }
}
