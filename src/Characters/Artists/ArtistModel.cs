/*
 * Artist model that adds an Id-checked copy step to the circus character model: when the two Ids
 * match, it hands this instance to the given model's base-class CopyTo.
 */
using System;

namespace Characters.Artists
{
    internal class ArtistModel : CircusCharacterModel
    {
        public ArtistModel(string name)
            : base(name)
        {
        }

        public void CopyTo(ArtistModel copy)
        {
            if(Id != copy.Id)
            {
                throw new Exception("Cannot clone object: Wrong UniqueBuildingId!");
            }
            ((CircusCharacterModel) copy).CopyTo(this);
            copy = null;
        }
    }
}
