using System;
using UnityEngine;

namespace Characters.Animals
{
    /// <summary>
    /// Class for animals in circus
    /// </summary>
    internal class AnimalView : CircusCharacterView {
        
        public AnimalView() : base() {}

		public event ClickOnPin OnTraningCompleted;
		public event ClickOnPin OnShowNeeds;
		internal event ClickOnPin OnClickNeedForPremium;

        /// <summary>
        /// Selects the animal building in build mode, otherwise runs its action
        /// </summary>
        public override void OnClick() {
            if (!CameraController.IsInAction) {
                CameraController.StorePosition();
            }
			// A missing building makes the next lines throw; buildings with a null ID never match.
			var building = BuildingManager.Buildings.Find(b => b.Data.ID == ID && b.Data.ID != null);

            // Is Build Mode
            if (GameManager.ActualGameState == GameManager.GameState.Build && !building.InTutorial) {
				GameManager.BuildModeSelect(building as BuildingMoveable);
            }
            else {
				building.Action();
            }
        }

		/// <summary>
		/// Callback for when trained pin is clicked
		/// </summary>
		public override void OnClickTrainedView() {
			// The pin is removed before the event is raised, so a handler can create a new one.
			if (this.TrainingDisplay != null) {
				ObjectInfoDisplayManager.DestroyDisplay(this.TrainingDisplay);
			}

			if (this.OnTraningCompleted != null) {
				this.OnTraningCompleted(this);
			}
		}

		/// <summary>
		/// Callback for when need pin is clicked
		/// </summary>
		protected override void OnClickNeedPin() {
			// The field is set to null here, unlike in the other callbacks, so the next pin is
			// created anew.
			ObjectInfoDisplayManager.DestroyDisplay(NeedDisplay);
			NeedDisplay = null;

			var spawnArtist = UnityEngine.Object.Instantiate(AnimalManager.JoyParticleFx);
			spawnArtist.transform.position = new Vector3(this.transform.position.x, spawnArtist.transform.position.y, this.transform.position.z);
            // The joy effect is destroyed after 3 seconds; it is placed at the animal's x and z
            // and keeps the prefab's height.
            spawnArtist.gameObject.AddComponent<Destroyer>().Initialize(3f);

			if (OnShowNeeds != null) {
				OnShowNeeds(this);
			}
		}

		/// <summary>
		/// Callback for when need joker pin is clicked
		/// </summary>
		protected override void OnClickNeedForPremiumPin() {
			if (this.NeedDisplayForPremium != null) {
				ObjectInfoDisplayManager.DestroyDisplay(this.NeedDisplayForPremium);
			}

			if (this.OnClickNeedForPremium != null) {
				this.OnClickNeedForPremium(this);
			}
		}
	}
}
