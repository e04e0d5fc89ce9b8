/*
 * Serializable shapes that JsonUtility fills from the games feed: one GameDescription per game,
 * with its texts, images, store link and reward fields, and GameDescriptionList holding the array.
 */
namespace Alvario.Modules.CrossPromotion
{
    using System.Collections.Generic;
    using UnityEngine;
    using System;
    
    [Serializable]
    public class GameDescription : JSONData
    {
        public int id;
        public string header;
        public string text;
        public List<ImageDescription> images;
        public string link_url;
        public string identifier;
        public bool crosspromotion_active;
        public int crosspromotion_reward;
        public string crosspromotion_currency;
        public string description_unity;
    }

    [Serializable]
    public class GameDescriptionList : JSONDataList
    {
        /// <summary>
        /// Named Items to match the wrapper key that ProcessJSONData adds.
        /// </summary>
        public List<GameDescription> Items;
    }
}
