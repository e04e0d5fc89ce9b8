/*
 * Lets animation events hide or show buildings by their data ID, and invokes OnStart once
 * GameManager reports that loading finished. Spawn reactivates a building and replays its scale
 * and position tweens, copying them from the BuildingManager templates the first time.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Circus.Cutscenes
{
	public class TrailerAnimator : MonoBehaviour
	{
		public UnityEvent OnStart;

		public void Hide(int buildingUId)
		{
			var building = BuildingManager.Buildings.Find(b => b.Data.ID == buildingUId);
			if (building == null)
			{
				Debug.LogWarning("Building not found!");
				return;
			}
			building.gameObject.SetActive(false);
		}

		public void Spawn(int buildingUId)
		{
			var building = BuildingManager.Buildings.Find(b => b.Data.ID == buildingUId);
			if (building == null)
			{
				Debug.LogWarning("Building not found!");
				return;
			}
			building.gameObject.SetActive(true);

			// The tween components are copied only while missing and then stay on the building, so
			// later spawns reuse them.
			if (building.EndConstructTweenScale == null)
			{
				building.EndConstructTweenScale = BuildingManager.instance.EndConstructTweenScale.CopyComponent<TweenScale>(building.GetBuildinGameObject());
			}
			if (building.EndConstructionTween == null)
			{
				building.EndConstructionTween = BuildingManager.instance.EndConstructTweenPosition.CopyComponent<TweenPosition>(building.GetBuildinGameObject());
			}

			building.EndConstructTweenScale.ResetToBeginning();
			building.EndConstructTweenScale.PlayForward();
			building.EndConstructionTween.ResetToBeginning();
			building.EndConstructionTween.PlayForward();
		}

		void Start()
		{
			// Removing before adding keeps a single subscription if Start runs again.
			GameManager.OnFinishedLoading -= OnFinishedLoading;
			GameManager.OnFinishedLoading += OnFinishedLoading;
		}

		void OnFinishedLoading()
		{
			OnStart.Invoke();
		}
	}
}
