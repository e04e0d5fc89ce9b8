using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Data the game keeps on the device between sessions, stored in PlayerPrefs.
/// </summary>
public static class CircusPlayerPrefs
{
    /// <summary>
    /// An item newly unlocked for the player whose "new" badge has not been seen yet. Each kind T
    /// keeps its own list of item IDs under its own PlayerPrefs key, e.g. the shop's list of
    /// building IDs.
    /// </summary>
    public class UnlockedItemData<T> where T : UnlockedItemData<T>, new()
    {
        public int ItemId;

        private static string PrefsKey
        {
            get { return "UnlockedItems_" + typeof(T).Name; }
        }

        /// <summary>
        /// The stored list in its saved order; empty when nothing is stored.
        /// </summary>
        public static List<UnlockedItemData<T>> GetLastUnlockedItems()
        {
            var items = new List<UnlockedItemData<T>>();

            string stored = PlayerPrefs.GetString(PrefsKey, string.Empty);
            if (string.IsNullOrEmpty(stored))
                return items;

            List<int> ids = JsonConvert.DeserializeObject<List<int>>(stored);
            if (ids == null)
                return items;

            foreach (int id in ids)
                items.Add(new T { ItemId = id });

            return items;
        }

        /// <summary>
        /// Writes the IDs of the given list over whatever was stored before.
        /// </summary>
        public static void SaveUnlockedShopItems(List<UnlockedItemData<T>> items)
        {
            var ids = new List<int>();
            if (items != null)
            {
                foreach (UnlockedItemData<T> item in items)
                {
                    if (item != null)
                        ids.Add(item.ItemId);
                }
            }

            PlayerPrefs.SetString(PrefsKey, JsonConvert.SerializeObject(ids));
            PlayerPrefs.Save();
        }

        public static void RemoveUnlockedItems()
        {
            PlayerPrefs.DeleteKey(PrefsKey);
        }
    }
}
