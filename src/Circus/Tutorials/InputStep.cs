/*
 * Makes a tutorial step wait for a click on one target object, and marks that target while the
 * step runs. SetClickableObject is the hub: it records the target, places an arrow, can schedule a
 * camera move, and routes clicks to TutorialManager.ClickedOnStepTarget through the Building's
 * OnClicked event or an added InputTrigger. The Set...Clickable methods find a target by building
 * type id and pass it on at once, poll for it, or only store it in ClickObject for StartStep.
 * EndStep destroys what ComponentsToRemove records, the arrow and the particle effect, cancels
 * pending invokes and the pin coroutine, and clears the building's click listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Circus.Tutorials
{
    class InputStep : ConditionStep
    {
        /// <summary>
        /// Arrow created by AttachArrow from ArrowPrefab; each later AttachArrow call destroys the
        /// previous one, and EndStep destroys the last.
        /// </summary>
        [HideInInspector]
        internal GameObject Arrow { get; set; }
        /// <summary>
        /// When set, EndStep turns IsEnabled off on a Building target; StartStep turns it on
        /// whatever this flag says.
        /// </summary>
        [SerializeField]
        public bool OnEndBuildingDisable = true;
        public bool SetAlsoPinClickable = true;
        /// <summary>
        /// Current click target. StartStep passes it to SetClickableObject, so
        /// SetCharacterPinClickable and SetAnimalViewClickable, which only assign it, take effect
        /// through StartStep.
        /// </summary>
        [SerializeField]
        public GameObject ClickObject;
        [SerializeField]
        public GameObject ArrowPrefab;

        /// <summary>
        /// Enables the camera move in StartTracking; a target on the layer named NGUI is never
        /// tracked.
        /// </summary>
        [SerializeField]
        public bool TargetTracking;
        /// <summary>
        /// Delay in seconds given to Invoke before StartTracking runs.
        /// </summary>
        [SerializeField]
        public float TrackingDelay;
        /// <summary>
        /// Used as the arrow's local position when the target is a UIWidget, otherwise as the
        /// UITutorialArrow offset.
        /// </summary>
        [SerializeField]
        public Vector3 ArrowPosition;
        /// <summary>
        /// Template tween; AttachAnimation replaces this reference with the copy it adds, so a
        /// later call copies from that copy.
        /// </summary>
        [SerializeField]
        public UITweener CallToActionAnimation;
        [SerializeField]
        public GameObject ParticleFXPrefab;
        [HideInInspector]
        internal ParticleSystem ParticleFxGameObject { get; set; }
        /// <summary>
        /// Handle of the WaitForPin coroutine, kept so a new SetBuildingPinClickable call or
        /// EndStep can stop the running one.
        /// </summary>
        protected System.Collections.IEnumerator _actCoroutine;
        /// <summary>
        /// Object StartTracking centres the camera on; set only when tracking was scheduled.
        /// </summary>
        protected GameObject TrackingObject;
        /// <summary>
        /// When true, AttachAnimation puts the tween on the target's parent, and AttachParticleFX
        /// looks for the UIWidget on the parent when one exists.
        /// </summary>
        [SerializeField]
        public bool ParentParent = false;
        /// <summary>
        /// Components this step added to other objects; EndStep destroys them in reverse order and
        /// empties the list.
        /// </summary>
        [HideInInspector]
        internal List<Component> ComponentsToRemove = new List<Component>();


        /// <summary>
        /// A null argument leaves the previous target and arrow untouched. Calling again replaces
        /// the arrow but keeps earlier triggers, which stay in ComponentsToRemove until EndStep.
        /// </summary>
        internal virtual void SetClickableObject(GameObject clickable)
        {
            if (clickable == null)
            {
                return;
            }

            ClickObject = clickable;
            AttachArrow();

            var ngUiLayer = LayerMask.NameToLayer("NGUI");

            // Invoke calls StartTracking by name after TrackingDelay seconds; a click through a
            // trigger added by AttachTrigger runs CancelInvoke, so clicking before the delay ends
            // skips the camera move.
            if (TargetTracking && clickable.layer != ngUiLayer)
            {
                TrackingObject = clickable;
                Invoke("StartTracking", TrackingDelay);
            }

            var building = clickable.GetComponent<Building>();

            if (building == null)
            {
                AttachTrigger(clickable.gameObject);
            }
            else
            {
                building.InTutorial = false;
                // Clearing all OnClicked listeners first makes ClickedOnStepTarget the only
                // handler while the step runs; EndStep removes it again.
                building.OnClicked.RemoveAllListeners();
                building.OnClicked.AddListener(TutorialManager.ClickedOnStepTarget);

                // The building's display object gets its own trigger so clicks on it also complete
                // the step.
                if (clickable.GetComponent<Building>().ActualDisplay != null)
                {
                    AttachTrigger(clickable.GetComponent<Building>().ActualDisplay.gameObject);
                }
            }
        }


        /// <summary>
        /// Without an argument the tween goes on ClickObject; nothing happens when no template is
        /// assigned. With ParentParent the target needs a parent transform.
        /// </summary>
        protected void AttachAnimation(GameObject go = null)
        {
            if (go == null)
            {
                go = ClickObject;
            }

            if (CallToActionAnimation == null)
            {
                return;
            }

            if (ParentParent == false)
            {
                ComponentsToRemove.Add(CallToActionAnimation = CallToActionAnimation.CopyComponent<UITweener>(go));
            }
            else
            {
                ComponentsToRemove.Add(CallToActionAnimation = CallToActionAnimation.CopyComponent<UITweener>(go.transform.parent.gameObject));
            }
        }


        /// <summary>
        /// The old arrow is destroyed before the prefab check, so with no ArrowPrefab the call only
        /// removes it.
        /// </summary>
        protected void AttachArrow(GameObject go = null)
        {
            if (Arrow != null)
            {
                Destroy(Arrow);
            }

            if (go == null)
            {
                go = ClickObject;
            }

            if (ArrowPrefab == null)
            {
                return;
            }

            var result = Instantiate(ArrowPrefab) as GameObject;

            Arrow = result;

            // A UI widget gets the arrow as a child so it moves with the widget; other targets get
            // an arrow under TutorialManager.ArrowRootTransform whose UITutorialArrow is given the
            // target transform and ArrowPosition as offset.
            var isUiWidget = go.GetComponent<UIWidget>() != null;

            if (isUiWidget)
            {
                Arrow.transform.parent = go.transform;
                Arrow.transform.localPosition = ArrowPosition;
                // Assigning transform.parent keeps the world scale, so the local scale is reset to
                // one in the new parent's space.
                Arrow.transform.localScale = Vector3.one;
            }
            else
            {
                Arrow.transform.parent = TutorialManager.ArrowRootTransform;
                Arrow.transform.position = Vector3.zero;
                Arrow.transform.localScale = Vector3.one;

                var tutorialArrow = Arrow.AddComponent<UITutorialArrow>();
                tutorialArrow.Target = go.transform;
                tutorialArrow.Offset = ArrowPosition;
            }
        }


        /// <summary>
        /// Replaces any earlier effect. A UIWidget gets the effect as a child scaled to its width
        /// and height; any other target gets it as a child offset along its up vector with the
        /// target's local scale copied.
        /// </summary>
        protected void AttachParticleFX(GameObject go = null)
        {
            if (go == null)
            {
                go = ClickObject;
            }

            if (ParticleFXPrefab == null)
            {
                return;
            }

            if (ParticleFxGameObject != null)
            {
                Destroy(ParticleFxGameObject.gameObject);
            }

            var uiWidget = ParentParent && go.transform.parent != null
                               ? go.transform.parent.GetComponent<UIWidget>()
                               : go.GetComponent<UIWidget>();

            if (uiWidget != null)
            {
                ParticleFxGameObject = Instantiate(
                    ParticleFXPrefab,
                    uiWidget.transform.position,
                    Quaternion.identity)
                                .GetComponent<ParticleSystem>();

                // A prefab without a ParticleSystem yields null here and the method returns before
                // parenting or playing.
                if (ParticleFxGameObject == null)
                {
                    return;
                }
                ParticleFxGameObject.transform.parent = uiWidget.transform;
                ParticleFxGameObject.transform.localPosition = Vector3.zero;
                ParticleFxGameObject.transform.localScale = new Vector3(uiWidget.width, uiWidget.height, 1f);
                // Edge pivots shift the effect by half the size toward the widget's middle, e.g. a
                // 200-wide widget with a Right pivot moves it 100 units left; corner and centre
                // pivots keep it at the widget origin.
                switch (uiWidget.pivot)
                {
                case UIWidget.Pivot.Right:
                    ParticleFxGameObject.transform.localPosition += Vector3.left * (uiWidget.width * 0.5f);
                    break;
                case UIWidget.Pivot.Left:
                    ParticleFxGameObject.transform.localPosition += Vector3.right * (uiWidget.width * 0.5f);
                    break;
                case UIWidget.Pivot.Top:
                    ParticleFxGameObject.transform.localPosition += Vector3.up * (uiWidget.height * 0.5f);
                    break;
                case UIWidget.Pivot.Bottom:
                    ParticleFxGameObject.transform.localPosition += Vector3.down * (uiWidget.height * 0.5f);
                    break;
                }
            }
            else
            {
                ParticleFxGameObject = Instantiate(
                    ParticleFXPrefab,
                    go.transform.position,
                    Quaternion.identity)
                                .GetComponent<ParticleSystem>();

                if (ParticleFxGameObject == null)
                {
                    return;
                }
                ParticleFxGameObject.transform.parent = go.transform;
                // The offset is half the target's world up vector applied as a local position.
                ParticleFxGameObject.transform.localPosition = Vector3.zero + go.transform.up*0.5f;
                ParticleFxGameObject.transform.localScale = go.transform.localScale;
            }

            ParticleFxGameObject.Play();
        }


        /// <summary>
        /// Replaces an InputTrigger whose first persistent listener is the TutorialManager
        /// instance; any other existing trigger stays beside the new one. The new trigger's click
        /// completes the step, cancels pending invokes such as StartTracking, and deletes the
        /// trigger itself.
        /// </summary>
        protected void AttachTrigger(GameObject clickable)
        {
            if (clickable == null)
            {
                return;
            }

            var trigger = clickable.GetComponent<InputTrigger>();

            if (trigger != null && trigger.OnClickTrigger.GetPersistentEventCount() > 0 && trigger.OnClickTrigger.GetPersistentTarget(0) == TutorialManager.Instance)
            {
                Destroy(trigger);
            }

            trigger = clickable.AddComponent<InputTrigger>();

            trigger.OnClickTrigger = new UnityEvent();
            trigger.OnClickTrigger.AddListener(TutorialManager.ClickedOnStepTarget);
            trigger.OnClickTrigger.AddListener(CancelInvoke);
            trigger.OnClickTrigger.AddListener(trigger.DeleteSelf);
            ComponentsToRemove.Add(trigger);
        }


        /// <summary>
        /// Stops current camera movement, centres on the target's xz position and blocks clicks and
        /// touches, releasing them after the same 1.4 passed to the camera move.
        /// </summary>
        protected virtual void StartTracking()
        {
            if (TargetTracking && TrackingObject != null)
            {
                CameraController.StopMovement();
                CameraController.CenterOnPoint(TrackingObject.transform.position.xz(), 1.4f, 5);
                InputManager.Instance.BlockClicksAndTouches(true);
                InputManager.Instance.UnBlockClicksAndTouches(1.4f);
            }
        }


        /// <summary>
        /// Uses the first building whose Data.Type equals id; logs and does nothing when none
        /// matches.
        /// </summary>
        public void SetBuildingClickable(int id)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == id);

            if (building == null)
            {
                Debug.Log("Building not found!");
                return;
            }

            SetClickableObject(building.gameObject);
        }


        public void SetBuildingPinClickable(int id)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == id);

            if (building == null)
            {
                Debug.Log("Building not found!");
                return;
            }

            // When the display does not exist yet, WaitForPin polls for it; stopping the previous
            // coroutine first keeps only one waiting.
            if (building.ActualDisplay != null)
            {
                SetClickableObject(building.ActualDisplay.gameObject);
                // The display is activated after wiring, so it shows even if it was inactive.
                building.ActualDisplay.gameObject.SetActive(true);
            }
            else
            {
                if (_actCoroutine != null)
                {
                    StopCoroutine(_actCoroutine);
                }
                _actCoroutine = WaitForPin(building);
                StartCoroutine(_actCoroutine);
            }
        }


        /// <summary>
        /// Checks once per second with no time limit; it ends only on success or when EndStep or
        /// another SetBuildingPinClickable call stops it.
        /// </summary>
        protected IEnumerator WaitForPin(Building building)
        {
            while (building.ActualDisplay == null)
            {
                yield return new WaitForSeconds(1f);
            }
            SetClickableObject(building.ActualDisplay.gameObject);
            building.ActualDisplay.gameObject.SetActive(true);
        }


        /// <summary>
        /// Returns silently when the building is missing, is not a BuildingStable, or its view is
        /// not found. Sets ClickObject to the view's display object without wiring it.
        /// </summary>
        public void SetCharacterPinClickable(int buildingTypeId)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == buildingTypeId);

            var stable = building as BuildingStable;

            if (stable == null)
            {
                return;
            }

            var animalView = Characters.CircusCharacterManager.FindCharacterView(stable.AnimalViewId);

            if (animalView == null)
            {
                return;
            }

            ClickObject = animalView.ActualDisplay.gameObject;
        }
        /// <summary>
        /// Same lookup as SetCharacterPinClickable, but stores the view's own game object.
        /// </summary>
        public void SetAnimalViewClickable(int id)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == id);

            var stablebuilding = building as BuildingStable;

            if (stablebuilding == null)
            {
                return;
            }

            var animalview = Characters.CircusCharacterManager.FindCharacterView(stablebuilding.AnimalViewId);

            if (animalview == null)
            {
                return;
            }

            ClickObject = animalview.gameObject;
        }
        /// <summary>
        /// After base.StartStep, nothing is wired when the conditions already hold or no target is
        /// set; a Building target also has itself and its collider enabled so it can take the
        /// click.
        /// </summary>
        internal override void StartStep()
        {
            base.StartStep();

            if (CheckCondition())
            {
                return;
            }
            if (ClickObject == null)
                return;

            SetClickableObject(ClickObject);

            var clickBuilding = ClickObject.GetComponent<Building>();

            if (clickBuilding == null)
                return;

            clickBuilding.IsEnabled = true;

            var col = clickBuilding.GetComponent<Collider>();

            if (col == null)
                return;

            col.enabled = true;
        }


        /// <summary>
        /// CancelInvoke and the coroutine stop come before anything is destroyed, so neither a
        /// pending StartTracking nor WaitForPin can act after the step ends.
        /// </summary>
        internal override void EndStep()
        {
            base.EndStep();
            CancelInvoke();

            if (_actCoroutine != null)
            {
                StopCoroutine(_actCoroutine);
            }

            if (ClickObject != null && CallToActionAnimation != null)
            {
                CallToActionAnimation.ResetToBeginning();
            }

            // Reverse iteration lets RemoveAt run inside the loop without skipping entries.
            for (int i = ComponentsToRemove.Count - 1; i >= 0; i--)
            {
                Destroy(ComponentsToRemove[i]);
                ComponentsToRemove.RemoveAt(i);
            }

            if (ParticleFxGameObject != null)
            {
                Destroy(ParticleFxGameObject.gameObject);
            }

            if (Arrow != null)
            {
                Destroy(Arrow);
            }

            if (ClickObject == null)
                return;

            var building = ClickObject.GetComponent<Building>();

            if (building == null)
                return;

            if (OnEndBuildingDisable)
            {
                building.IsEnabled = false;
            }

            // Listeners are removed whether or not the building was disabled, including the
            // ClickedOnStepTarget added in SetClickableObject.
            building.OnClicked.RemoveAllListeners();

        }

        /// <summary>
        /// Returns false for a missing or empty list, so such a step waits for a click; the
        /// non-short-circuit &amp; calls CheckCondition on every condition even after one fails.
        /// </summary>
        internal override bool CheckCondition()
        {
            if (Conditions == null || Conditions.Length == 0)
                return false;

            // Need ALL conditions
            return Conditions.Aggregate(true, (current, condition) => current & condition.CheckCondition());
        }
    }
}
