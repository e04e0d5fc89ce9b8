/*
 * Base cutscene behaviour that swaps two groups of scene objects, turns the camera controller off
 * and fires OnStart when started, then reverses all of that, fires OnEnd and reports to
 * CutsceneManager when ended. In between, it walks the Dialogs array through DialogManager with
 * ActualDialog as the cursor, either alongside the Animator or pausing the Animator until the
 * player continues. Start must run before any dialog call, because it resets the cursor and looks
 * up the Animator.
 */
using System;
using Circus.Dialogs;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Circus.Cutscenes
{
    public class Cutscene : MonoBehaviour
    {
        [Space]

        [Tooltip("These objects are disabled during the cutscene and enabled again afterwards")]
        [SerializeField]
        protected internal GameObject[] DisabledObjects;

        [Tooltip("These objects are enabled during the cutscene and disabled again afterwards")]
        [SerializeField]
        protected internal GameObject[] EnabledObjects;

        [Space]

        [SerializeField]
        protected internal Dialog[] Dialogs;

        /// <summary>
        /// Index of the next entry in Dialogs to show; Start resets it to 0 and each shown dialog
        /// advances it by one.
        /// </summary>
        protected internal int ActualDialog;

        protected internal Animator AnimatorComponent;

        [SerializeField]
        protected internal UnityEvent OnStart;

        [SerializeField]
        protected internal UnityEvent OnEnd;

		[SerializeField]
		protected internal AudioSource[] AudioSourceComponents;

        internal virtual void StartCutscene()
        {
            foreach (var obj in DisabledObjects)
            {
                obj.SetActive(false);
            }

            foreach (var obj in EnabledObjects)
            {
                obj.SetActive(true);
            }

            CameraController.SetActive(false);
            OnStart.Invoke();
        }

        /// <summary>
        /// Shows the next dialog in paused mode and freezes the Animator; Continue, hooked to
        /// DialogManager.OnContinue by NextDialogPaused, undoes both.
        /// </summary>
        internal virtual void Pause()
        {
            NextDialogPaused();
            AnimatorComponent.enabled = false;
        }

        internal virtual void Continue()
        {
            // Unsubscribing first means one continue event resumes the cutscene once, not again on
            // every later event.
            DialogManager.OnContinue -= Continue;
            AnimatorComponent.enabled = true;
            NextDialog();
        }

		internal virtual void PlaySound(int index)
		{
			if (AudioSourceComponents.Length <= 0)
			{
				Debug.LogWarning("No Sounds attached!");
				return;
			}

			if (index < 0 || index >= AudioSourceComponents.Length)
			{
				Debug.LogWarning("Invalid sound index!");
				return;
			}

			// A source that reports isPlaying gets UnPause; any other source is started with Play.
			if (AudioSourceComponents[index].isPlaying)
			{
				AudioSourceComponents[index].UnPause();
			}
			else
			{
				AudioSourceComponents[index].Play();
			}
		}

		internal virtual void StopSound(int index)
		{
			if (AudioSourceComponents.Length <= 0)
			{
				Debug.LogWarning("No Sounds attached!");
				return;
			}

			if (index < 0 || index >= AudioSourceComponents.Length)
			{
				Debug.LogWarning("Invalid sound index!");
				return;
			}

			AudioSourceComponents[index].Pause();
		}

        internal virtual void EndCutscene()
        {
            foreach (var obj in DisabledObjects)
            {
                obj.SetActive(true);
            }
            foreach (var obj in EnabledObjects)
            {
                // A destroyed entry, such as EnabledObjects[0] after CutsceneActor.OnClickPin,
                // compares equal to null under Unity's equality and is skipped.
                if (obj != null)
                    obj.SetActive(false);
            }

			OnEnd.Invoke();
            CameraController.SetActive(true);
            CutsceneManager.EndCutscene(this);
        }

        internal void SetMainCameraActive(bool show)
        {
            CameraController.SetActive(show);
        }

        /// <summary>
        /// With two dialogs, the first call shows Dialogs[0] and sets ActualDialog to 1, the second
        /// shows Dialogs[1], and the third closes the dialog.
        /// </summary>
        internal void NextDialog()
        {
            if (Dialogs.Length > ActualDialog)
            {
                DialogManager.ShowDialog(Dialogs[ActualDialog], false);
                ActualDialog++;
            }
            else
            {
                DialogManager.CloseDialog();
            }
        }

        internal void NextDialogPaused()
        {
            if (Dialogs.Length > ActualDialog)
            {
                DialogManager.ShowDialog(Dialogs[ActualDialog], true);
                // Removing before adding keeps Continue subscribed only once, even if this runs
                // again before the player continues.
                DialogManager.OnContinue -= Continue;
                DialogManager.OnContinue += Continue;
                ActualDialog++;
            }
            else
            {
                DialogManager.CloseDialog();
            }
        }

        protected internal virtual void Start()
        {
            ActualDialog = 0;

            AnimatorComponent = GetComponent<Animator>();

            // This is only a warning; Pause, Continue and subclass triggers still use
            // AnimatorComponent later.
            if (AnimatorComponent == null)
            {
                Debug.LogWarning("No animator script!");
            }
        }
    }
}
