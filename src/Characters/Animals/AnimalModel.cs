using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MoreLinq;

namespace Characters.Animals
{
	/// <summary>
	/// Class for circus animal model
	/// </summary>
	internal class AnimalModel : CircusCharacterModel {
		/// <summary>
		/// counter for unique ids
		/// </summary>
		private static int idCounter = 0;

		/// <summary>
		/// all the available animals
		/// </summary>
		public static Dictionary<AnimalType, string> AnimalHash = new Dictionary<AnimalType, string> {
			{AnimalType.Elefant, "Elefant"},
			{AnimalType.Tiger, "Tiger"}
		};

        /// <summary>
        /// Initializes animal model with name
        /// </summary>
        /// <param name="name">Animal name</param>
        public AnimalModel(string name) : base(name) {
		}

        /// <summary>
        /// Copies the data of a model with the same id into this model
        /// </summary>
        /// <param name="copy">Source to copy data from</param>
		public void CopyTo(AnimalModel copy) {
			// Only models with the same Id may be combined; anything else throws.
			if (Id != copy.Id) {
				throw new Exception("Cannot clone object: Wrong UniqueBuildingId!");
			}

			((CircusCharacterModel) copy).CopyTo(this);
		}
	}
}
