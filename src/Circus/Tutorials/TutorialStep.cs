/*
 * Base for tutorial steps: StartStep and EndStep fire the configured events and temporarily block
 * listed UI objects. The subclasses shown override both and call these first.
 */
using System.Collections.Generic;
using Circus.Cutscenes;
using Circus.Dialogs;
using UnityEngine;

namespace Circus.Tutorials
{
    abstract class TutorialStep : MonoBehaviour
    {
        [SerializeField]
        internal Dialog StepDialog;

        [SerializeField]
        internal UnityEngine.Events.UnityEvent OnStartEvent;

        /// <summary>
        /// Null entries are skipped; only UIButton and GUIJumpToBuilding components on these
        /// objects are affected.
        /// </summary>
        [SerializeField]
        internal List<MonoBehaviour> DisabledObjects;

        [SerializeField]
        internal CutsceneActor Cutscene;

        [SerializeField]
        internal UnityEngine.Events.UnityEvent OnEndEvent;

        [SerializeField]
        internal bool DependsOnCallback;

        [SerializeField]
        internal string RequestCallbackKey;
        
        /// <summary>
        /// Optional second pair of start and end events; skipped when not assigned.
        /// </summary>
        [SerializeField]
        internal StepEvent Events;

        /// <summary>
        /// OnStartEvent fires before Events.OnStart; then each listed object with a UIButton gets a
        /// UIChangeTutorialButtonDisable component and any GUIJumpToBuilding is disabled.
        /// </summary>
        internal virtual void StartStep()
        {
            OnStartEvent.Invoke();

            if (Events != null)
            {
                Events.OnStart.Invoke();
            }

            foreach (var o in DisabledObjects)
            {
                if (o == null)
                {
                    continue;
                }

                var uiButton = o.GetComponent<UIButton>();

                if (uiButton)
                {
                    o.gameObject.AddComponent<UIChangeTutorialButtonDisable>();
                }

                var jumper = o.GetComponent<GUIJumpToBuilding>();

                if (jumper)
                {
                    jumper.enabled = false;
                }
            }
        }

        /// <summary>
        /// Reverses StartStep: deletes the first UIChangeTutorialButtonDisable found and re-enables
        /// any GUIJumpToBuilding, even one that was disabled before the step began.
        /// </summary>
        internal virtual void EndStep()
        {
            OnEndEvent.Invoke();

            if (Events != null)
            {
                Events.OnEnd.Invoke();
            }

            foreach (var o in DisabledObjects)
            {
                if (o == null)
                {
                    continue;
                }

                var uiButtonTutorialDisable = o.gameObject.GetComponent<UIChangeTutorialButtonDisable>();

                if (uiButtonTutorialDisable != null)
                {
                    uiButtonTutorialDisable.Delete();
                }

                var jumper = o.GetComponent<GUIJumpToBuilding>();
                if (jumper != null)
                {
                    jumper.enabled = true;
                }
            }
        }
    }
}
