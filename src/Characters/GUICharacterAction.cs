/*
 * Drives one character-action button. SetButtonTimer starts a coroutine that counts down once per
 * fixed step, shrinking the timer sprite and updating the label, then waits one second and calls
 * the stored finish delegate with the stored model. The timer state lives in fields, so OnEnable
 * can restart the coroutine after the object was inactive. Instances sort by action kind, then by
 * player level.
 */
using System;
using System.Collections.Generic;
using Circus.Dialogs;
using UnityEngine;

namespace Characters
{
    public class GUICharacterAction : MonoBehaviour, IComparable
    {
        /// <summary>
        /// Callback that receives the model passed to SetButtonTimer once the countdown and its
        /// one-second tail have ended.
        /// </summary>
        public delegate void OnFinish(CircusCharacterModel model);

        public GUICharacterActionDragDropButton BtnDragDrop;
        public UILabel LblButton;
        public UISprite SprIcon;
        public UISprite SprLock;
        public UISprite SprTimer;
        [SerializeField] internal UISprite SprBackground;
        private float _seconds;
        private float _duration;
        /// <summary>
        /// _timerSet and _finishPending let OnEnable tell whether a countdown, or only its final
        /// callback, is still owed.
        /// </summary>
        private bool _timerSet;
        private bool _finishPending;
        private OnFinish _onFinishDel;
        private CircusCharacterModel _model;
        public TooltipCaster TCaster;
       

        public CharacterAction Action
        {
            get { return BtnDragDrop.Action; }
        }

        

        public void DisableButton()
        {
            _seconds = 0;
            _duration = 0;
            LblButton.enabled = false;
            SprTimer.enabled = true;
            SprTimer.fillAmount = 1;
            BtnDragDrop.Glow.SetActive(false);
            BtnDragDrop.GetComponent<BoxCollider>().enabled = false;
        }

        /// <summary>
        /// The coroutine starts here only if the object is active in the hierarchy; otherwise
        /// OnEnable starts it later from the stored fields.
        /// </summary>
        public void SetButtonTimer(float sec, float duration, OnFinish del, CircusCharacterModel model)
        {
            _seconds = sec;
            _duration = duration;
            _timerSet = true;
            _onFinishDel = del;
            _model = model;
            _finishPending = false;
            // Stops any earlier countdown so that only one runs.
            StopAllCoroutines();
            if (_timerSet && _seconds >= 0 && gameObject.activeInHierarchy)
            {
                StartCoroutine("ButtonUpdate");
            }
        }

        private System.Collections.IEnumerator ButtonUpdate()
        {
            while (_seconds >= 0)
            {
                // The fill runs from sec/duration toward 0; for example, 30 of 60 seconds left
                // gives 0.5.
                SprTimer.fillAmount = (_seconds/_duration);
                LblButton.text = SecondsToTimeString(_seconds);
                yield return new WaitForFixedUpdate();
                _seconds -= Time.fixedDeltaTime;
            }
            // The flag covers the one-second wait. If the object is disabled here, OnEnable reruns
            // the coroutine, which skips the loop because _seconds is below zero and still fires
            // the callback.
            _finishPending = true;
            yield return new WaitForSeconds(1);
            _finishPending = false;
            if (_onFinishDel != null) _onFinishDel(_model);
        }

        private void OnEnable()
        {
            StopAllCoroutines();
            if (_timerSet && (_seconds >= 0 || _finishPending))
            {
                StartCoroutine("ButtonUpdate");
            }
        }

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        private string SecondsToTimeString(float seconds)
        {
            // Rounds up before splitting, so 3725.2 becomes 3726, giving 1 h, 2 min and 6 s, or
            // "01:02:06". Below one hour the hour part is left out, so 65 gives "01:05".
            int sec = (Mathf.CeilToInt(seconds)%60);
            int min = ((Mathf.CeilToInt(seconds)/60)%60);
            int hour = ((Mathf.CeilToInt(seconds)/60)/60);

            string hourString = hour > 0 ? (hour < 10 ? "0"+hour+":" : hour.ToString() + ":") : string.Empty;
            string minString = min > 0 ? (min < 10 ? "0" + min : min.ToString()) : "00";
            string secString = sec > 0 ? (sec < 10 ? "0" + sec : sec.ToString()) : "00";

            return hourString + minString + ":" + secString;
        }

        public int CompareTo(object obj)
        {
            // Any instance sorts after null.
            if (obj == null)
            {
                return 1;
            }

            GUICharacterAction otherCharAct = obj as GUICharacterAction;
            if (otherCharAct != null)
            {
                int result = Action.CharAction.CompareTo(otherCharAct.Action.CharAction);
                return result == 0 ? Action.PlayerLevel.CompareTo(otherCharAct.Action.PlayerLevel) : result;
            }
            else
            {
                throw new ArgumentException("Object is not a GUICharacterAction");
            }
        }
    }
}
