/*
 * Gives the artist character window a fixed lookup from booth building IDs to label keys, written
 * as string literals.
 */
using System.Collections.Generic;

namespace Characters.Artists
{
    class GUIArtistsWindow : GUICharacterWindow
    {
        /// <summary>
        /// Indexing with an ID outside these nine booths throws KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<int, string> ArtistLabels = new Dictionary<int, string>()
        {
            { ID.AcrobatBooth, "acrobat_caravan" },
            { ID.ClownBooth, "clown_caravan" },
            { ID.FireEaterBooth, "fireeater_caravan" },
            { ID.ArtistBooth, "artist_caravan" },
            { ID.JugglerBooth, "juggler_caravan" },
            { ID.KnifeThrowerBooth, "knifethrower_caravan" },
            { ID.TamerBooth, "tamer_caravan" },
            { ID.WizardBooth, "wizard_caravan" },
            { ID.BladeArtistBooth, "bladeartist_caravan" }
        };
    }
}
