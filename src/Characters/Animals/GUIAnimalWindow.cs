/*
 * Gives the animal character window a fixed lookup from enclosure building IDs to the translation
 * keys of their labels.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Characters.Animals
{
    public class GUIAnimalWindow : GUICharacterWindow
    {
        /// <summary>
        /// Built once per window instance; if two of these ID constants shared a value, the
        /// initializer would throw ArgumentException on construction, and indexing with an ID not
        /// listed here throws KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<int, string> AnimalLabels = new Dictionary<int, string>()
        {
            { ID.ElephantCage, TranslationData.KeyElephantEnclosure },
            { ID.BearCage, TranslationData.KeyBearEnclosure },
            { ID.CamelCage, TranslationData.KeyCamelEnclosure },
            { ID.LamaCage, TranslationData.KeyLamaEnclosure },
            { ID.LionCage, TranslationData.KeyLionEnclosure },
            { ID.MonkeyCage, TranslationData.KeyMonkeyEnclosure },
            { ID.TigerCage, TranslationData.KeyTigerEnclosure },
            { ID.ZebraCage, TranslationData.KeyZebraEnclosure },
            { ID.PonyCage, TranslationData.KeyPonyEnclosure },
            { ID.HorseCage, TranslationData.KeyHorseEnclosure },
            { ID.WhiteTigerCage, TranslationData.KeyWhiteTigerEnclosure },
            { ID.GiraffeCage, TranslationData.KeyGiraffeEnclosure }
        };
    }
}
