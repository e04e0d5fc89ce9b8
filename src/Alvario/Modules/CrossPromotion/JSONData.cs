/*
 * Base types for the feed models: JSONData items and JSONDataList, whose JSON property keeps the
 * wrapped text that DownloadJSONData checks before fetching.
 */
namespace Alvario.Modules.CrossPromotion
{
    using System.Collections.Generic;
    using UnityEngine;
    
    [System.Serializable]
    public abstract class JSONData
    {
        protected JSONData()
        {
        }
    }

    [System.Serializable]
    public class JSONDataList
    {
        public JSONDataList()
        {
        }

        [SerializeField]
        public string JSON { get; set; }

        [SerializeField]
        public List<JSONData> Items;
    }
}
