/*
 * Runs a scripted tutorial made of steps, each holding an ordered list of screens, against a
 * backend step counter that SetTutorial stores. StartTutorial picks the step from
 * TutorialFunctions and starts the coroutine for its first screen. The coroutine disables the
 * listed objects and opens the popup or info element. It fires the screen's start event, reports
 * progress and then hooks the action objects to ActionDelegate. A click on a hooked object or the
 * closing of a popup calls ContinueTutorial, which undoes the current screen before moving the
 * indexes to the next one. Everything runs through the single instance set in Awake, so no static
 * member works before that.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : MonoBehaviour
{
	/// <summary>
	/// Serialized so that each screen can be set up in the inspector.
	/// </summary>
	[System.Serializable]
	public class TutorialScreen
	{
		public string InspectorIdentifierSubstate;
		public bool PreventExecution;
		public List<MonoBehaviour> DisabledObjects;
		public List<MonoBehaviour> ActionObjects;
		public UIWidget IndicatorPrefab;
		public int TutorialScreenNumber;
		public string NamePopupGraphic;
		public string TextHeader;
		public string TextDescription;
		public EventDelegate StartEvent;
	}
	
	[System.Serializable]
	public class TutorialStep
	{
		public string InspectorIdentifierStep;
		public List<TutorialScreen> Screens;
	}
	
	/// <summary>
	/// True whenever the stored backend step is positive; a value of 0 or below means no tutorial
	/// is running.
	/// </summary>
	public static bool TutorialActive
	{
		get { return backendTutorialStep > 0; }
	}
	
	public static int ActualTutorialStepIndex { get; private set; }
	public static int ActualTutorialSubstateIndex { get; private set; }
	
	/// <summary>
	/// Returns null when either index is past the end of its list, so callers can test for a
	/// finished or unconfigured position.
	/// </summary>
	public static TutorialScreen ActualTutorialStep
	{
		get
		{
			if (ActualTutorialStepIndex >= instance.tutorialSteps.Count || ActualTutorialSubstateIndex >= instance.tutorialSteps[ActualTutorialStepIndex].Screens.Count)
			{
				return null;
			}
			return instance.tutorialSteps[ActualTutorialStepIndex].Screens[ActualTutorialSubstateIndex];
		}
	}
	
	/// <summary>
	/// Holds the last value passed to SetTutorial.
	/// </summary>
	private static int backendTutorialStep { get; set; }
	
	/// <summary>
	/// A value lower than the stored one counts as finishing the tutorial and fires the tracking
	/// event first. For example, a stored 5 followed by SetTutorial(0) triggers the event and
	/// leaves TutorialActive false.
	/// </summary>
	public static void SetTutorial(int tutorialStep)
	{
		if (backendTutorialStep > tutorialStep)
		{
			MobileAppTrackingManager.TriggerEventTutorialFinished();
		}

		backendTutorialStep = tutorialStep;
	}

	private static TutorialManager instance;

	[SerializeField]
	private List<MonoBehaviour> tutorialDisabledObjects;

	[SerializeField]
	private List<GUIBase> tutorialGUIElements;

	[SerializeField]
	private Transform tutorialArrowParent;

	[SerializeField]
	private List<TutorialStep> tutorialSteps;

	/// <summary>
	/// Set when a screen shows a GUITutorialScreen popup, so that ClosePopup advances the tutorial.
	/// </summary>
	private bool continueAfterPopup;

	/// <summary>
	/// Created in Awake; the coroutine adds it to buttons, buildings and recipe menus, so their
	/// action runs ContinueTutorial.
	/// </summary>
	public static EventDelegate ActionDelegate { get; private set; }

	private void Awake()
	{
		instance = this;

		// The delegate names ContinueTutorial by string, so renaming that method breaks every
		// hooked action.
		ActionDelegate = new EventDelegate(this, "ContinueTutorial");
	}

	public static void StartTutorial()
	{
		if (TutorialActive)
		{
			UIChangeTutorialButtonDisable.DisableText = "tutorial_disable";

			// The step index comes from TutorialFunctions, and substates always restart at 0. The
			// coroutine only starts when both indexes fall inside the configured lists.
			ActualTutorialStepIndex = TutorialFunctions.GetActualTutorialStep();
			ActualTutorialSubstateIndex = 0;
			
			if (ActualTutorialStepIndex >= 0 && ActualTutorialStepIndex < instance.tutorialSteps.Count && ActualTutorialSubstateIndex < instance.tutorialSteps[ActualTutorialStepIndex].Screens.Count)
			{
				instance.StartCoroutine(instance.StartActualTutorialStepCoroutine());
			}
		}
	}
	
	public static void ClosePopup()
	{
		if (instance.continueAfterPopup)
		{
			instance.ContinueTutorial();
		}
	}
	
	/// <summary>
	/// StopActualTutorialStep must run before the indexes change, because it undoes the screen at
	/// the current position. The method moves to the next screen of the same step, or else to
	/// screen 0 of the next step. At the last screen of the last step it returns without starting
	/// anything. For example, with steps holding 3 and 2 screens, position (0,2) becomes (1,0), and
	/// position (1,1) stays where it is.
	/// </summary>
	public void ContinueTutorial()
	{
		StopActualTutorialStep();
		
		if (ActualTutorialStepIndex >= tutorialSteps.Count)
		{
			return;
		}
		
		if (ActualTutorialSubstateIndex + 1 < tutorialSteps[ActualTutorialStepIndex].Screens.Count)
		{
			ActualTutorialSubstateIndex++;
		}
		else if (ActualTutorialStepIndex + 1 < tutorialSteps.Count)
		{
			ActualTutorialStepIndex++;
			ActualTutorialSubstateIndex = 0;
		}
		else { return; }
		
		StartCoroutine(StartActualTutorialStepCoroutine());
	}
	
	public static void RestartActualTutorialStep()
	{
	}

	private IEnumerator StartActualTutorialStepCoroutine()
	{
		TutorialScreen actualTutorialScreen = tutorialSteps[ActualTutorialStepIndex].Screens[ActualTutorialSubstateIndex];

		TutorialFunctions.SetTutorialSpecialties();

		// Adds the manager-wide disabled list to this screen's own list, so the same loop disables
		// both here and StopActualTutorialStep re-enables both.
		actualTutorialScreen.DisabledObjects.AddRange(tutorialDisabledObjects);

		if (actualTutorialScreen.DisabledObjects != null)
		{
			foreach (MonoBehaviour uiObj in actualTutorialScreen.DisabledObjects)
			{
				if (uiObj != null)
				{
					// Each type is disabled in its own way, and StopActualTutorialStep mirrors
					// these branches. Any other type has its whole GameObject deactivated.
					if (uiObj is UIButton)
					{
						uiObj.gameObject.AddComponent<UIChangeTutorialButtonDisable>();
					}
					else if (uiObj is Building)
					{
						((Building)uiObj).IsEnabled = false;
					}
					else if (uiObj is UIScrollView)
					{
						((UIScrollView)uiObj).enabled = false;
					}
					else if (uiObj is GUIRingMenuProduction)
					{
						((GUIRingMenuProduction)uiObj).SetActive(false);
					}
					else if (uiObj is GUIJumpToBuilding)
					{
						((GUIJumpToBuilding)uiObj).GetComponent<BoxCollider>().enabled = false;
					}
					else
					{
						uiObj.gameObject.SetActive(false);
					}
				}
			}
		}

		// TutorialScreenNumber indexes tutorialGUIElements, and an index outside that list shows
		// no GUI element. A popup screen receives the graphic name plus the translated header,
		// description and header with "_top" appended. An info element receives only the
		// description.
		if (actualTutorialScreen.TutorialScreenNumber >= 0 && actualTutorialScreen.TutorialScreenNumber < tutorialGUIElements.Count)
		{
			if (tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] is GUITutorialScreen)
			{
				continueAfterPopup = true;
				(tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] as GUITutorialScreen).Initialize(actualTutorialScreen.NamePopupGraphic,
				                                                                                                 TranslationManager.GetTranslation(actualTutorialScreen.TextHeader),
				                                                                                                 TranslationManager.GetTranslation(actualTutorialScreen.TextDescription),
				                                                                                                 TranslationManager.GetTranslation(actualTutorialScreen.TextHeader + "_top"));

			}
			else if (tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] is GUITutorialInfo)
			{
				(tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] as GUITutorialInfo).Initialize(TranslationManager.GetTranslation(actualTutorialScreen.TextDescription));
			}
		}

		// The wait-for-network screen stays up while the start event and the step increment
		// finish.
		GameManager.ShowWaitForNetworkScreen(true, true);
		
		// The code waits two frames, then until no request is in progress, then two more frames,
		// before it runs the start event.
		if (actualTutorialScreen.StartEvent.isValid)
		{
			yield return null;
			yield return null;
			while (NetworkManager.RequestInProgress)
			{
				yield return null;
			}

			yield return null;
			yield return null;
			
			actualTutorialScreen.StartEvent.Execute();
			
		}
		
		// Reports progress only when the backend is behind this step. For example, a backend step
		// of 3 at index 3 sends the increment because 3 < 4.
		if (backendTutorialStep < ActualTutorialStepIndex + 1)
		{
			NetworkRequests.IncrementTutorialStep();
		}

		yield return null;
		yield return null;

		while (NetworkManager.RequestInProgress)
		{
			yield return null;
		}
		
		yield return null;
		yield return null;

		GameManager.ShowWaitForNetworkScreen(false, false);

		// A screen with PreventExecution still goes through the setup above, but it advances at
		// once without waiting for input.
		if (!actualTutorialScreen.PreventExecution)
		{
			if (actualTutorialScreen.ActionObjects != null)
			{
				foreach (MonoBehaviour uiObj in actualTutorialScreen.ActionObjects)
				{
					if (uiObj != null)
					{
						if (uiObj is UIButton)
						{
							(uiObj as UIButton).onClick.Add(ActionDelegate);
						}
						else if (uiObj is Building)
						{
							// Buildings also get their collider turned back on, so they can
							// receive the click.
							uiObj.GetComponent<Collider>().enabled = true;
							((Building)uiObj).IsEnabled = true;
							((Building)uiObj).ClickEvent = ActionDelegate;
						}
						else if (uiObj is GUIRingMenuRecipe)
						{
							((GUIRingMenuRecipe)uiObj).ReleasedInAreaAction = ActionDelegate;
						}

						// An indicator is requested for every non-null action object, including
						// types without a hook branch above.
						InstantiateTutorialIndicator(uiObj.transform);
					}
				}
			}
		}
		else
		{
			ContinueTutorial();
		}
	}
	
	/// <summary>
	/// Reverses what the coroutine did for the screen at the current indexes. It closes the GUI
	/// element, unhooks ActionDelegate, re-enables the disabled objects and destroys the
	/// indicators.
	/// </summary>
	private void StopActualTutorialStep()
	{
		TutorialScreen actualTutorialScreen = tutorialSteps[ActualTutorialStepIndex].Screens[ActualTutorialSubstateIndex];

		if (actualTutorialScreen.TutorialScreenNumber >= 0 && actualTutorialScreen.TutorialScreenNumber < tutorialGUIElements.Count)
		{
			tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber].Close();
		}

		TutorialFunctions.UnsetTutorialSpecialties();
		
		if (actualTutorialScreen.ActionObjects != null)
		{
			foreach (MonoBehaviour uiObj in actualTutorialScreen.ActionObjects)
			{
				if (uiObj != null)
				{
					if (uiObj is UIButton)
					{
						(uiObj as UIButton).onClick.Remove(ActionDelegate);
					}
					else if (uiObj is Building)
					{
						((Building)uiObj).ClickEvent = null;
					}
					else if (uiObj is GUIRingMenuRecipe)
					{
						((GUIRingMenuRecipe)uiObj).ReleasedInAreaAction = null;
					}
				}
			}
		}
		
		if (actualTutorialScreen.DisabledObjects != null)
		{
			foreach (MonoBehaviour uiObj in actualTutorialScreen.DisabledObjects)
			{
				if (uiObj != null)
				{
					if (uiObj is UIButton)
					{
						UIChangeTutorialButtonDisable tempChangeDisable = uiObj.GetComponent<UIChangeTutorialButtonDisable>();
						
						if (tempChangeDisable != null)
						{
							tempChangeDisable.Delete();
						}
                    }
					else if (uiObj is Building)
					{
						((Building)uiObj).IsEnabled = true;
					}
					else if (uiObj is UIScrollView)
					{
						((UIScrollView)uiObj).enabled = true;
					}
					else if (uiObj is GUIRingMenuProduction)
					{
						((GUIRingMenuProduction)uiObj).SetActive(true);
					}
					else if (uiObj is GUIJumpToBuilding)
					{
						((GUIJumpToBuilding)uiObj).GetComponent<BoxCollider>().enabled = true;
					}
					else
					{
						uiObj.gameObject.SetActive(true);
					}
				}
			}
		}
		
		DestroyTutorialIndicators();
	}

	public static void InstantiateTutorialIndicator(Transform transParent)
	{
		instance.StartCoroutine(instance.InstantiateTutorialIndicatorCoroutine(transParent));
	}
	
	/// <summary>
	/// After the network settles, the coroutine records the current position and waits one second.
	/// It only spawns when the tutorial is still on that same screen, so it creates no indicator
	/// for a screen that has already advanced.
	/// </summary>
	private IEnumerator InstantiateTutorialIndicatorCoroutine(Transform transParent)
	{
		yield return null;
		yield return null;
		
		while (NetworkManager.RequestInProgress)
		{
			yield return null;
		}

		int tutIndex = ActualTutorialStepIndex;
		int tutSubstateIndex = ActualTutorialSubstateIndex;

		if (transParent != null && ActualTutorialStep.IndicatorPrefab != null)
		{
			yield return new WaitForSeconds(1.0f);

			if (tutIndex == ActualTutorialStepIndex && tutSubstateIndex == ActualTutorialSubstateIndex)
			{
				UIObjectInfoDisplay tmpInfoDisplay = ((UIObjectInfoDisplay)ActualTutorialStep.IndicatorPrefab.GetComponent<UIObjectInfoDisplay>());

				if (tmpInfoDisplay == null)
				{
					// A prefab without UIObjectInfoDisplay is placed under tutorialArrowParent at
					// the target's world position. The prefab's own world position is then added
					// as a local offset.
					GameObject prefabInstantiation = Instantiate(ActualTutorialStep.IndicatorPrefab.gameObject, ActualTutorialStep.IndicatorPrefab.transform.localPosition, ActualTutorialStep.IndicatorPrefab.transform.rotation) as GameObject;
					prefabInstantiation.transform.parent = instance.tutorialArrowParent;
					prefabInstantiation.transform.localScale = Vector3.one;

					prefabInstantiation.transform.position = transParent.position;
					prefabInstantiation.transform.localPosition += ActualTutorialStep.IndicatorPrefab.transform.position;

					instance.tutorialStepObjects.Add(prefabInstantiation);
				}
				else
				{
					// A prefab with UIObjectInfoDisplay is created through the info display
					// factory on the target, with a move action of (0, 1.5, 0).
					tmpInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(tmpInfoDisplay, transParent, false, new Vector2(), 0);
					tmpInfoDisplay.SetMoveAction(new Vector3(0.0f, 1.5f, 0.0f), 0.1f, false);

					instance.tutorialStepObjects.Add(tmpInfoDisplay.gameObject);
				}

			}
		}
	}
	
	/// <summary>
	/// Collects every spawned indicator so that DestroyTutorialIndicators can remove them when the
	/// screen stops.
	/// </summary>
	private List<GameObject>  tutorialStepObjects = new List<GameObject>();
	
	private void DestroyTutorialIndicators()
	{
		tutorialStepObjects.ForEach(Destroy);
		tutorialStepObjects.Clear();
	}
}
