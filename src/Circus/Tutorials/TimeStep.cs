/*
 * Holds a tutorial step for a set duration, optionally ending early on any click, while blocking
 * input and optionally playing a particle effect at an object. The step's condition holds once the
 * timer reaches Time; a click instead reports the step target directly.
 */
using UnityEngine;
using System.Collections;

namespace Circus.Tutorials
{
    internal class TimeStep : ConditionStep
    {
        /// <summary>
        /// Duration the timer must reach; zero or less makes CheckCondition true from the start.
        /// </summary>
        [SerializeField]
        internal float Time;
        [SerializeField]
        internal bool IgnoreTimescale;
        [SerializeField]
        internal bool ClickToContinue;
        [SerializeField]
        internal GameObject ObjectToShow;
        [SerializeField]
        internal ParticleSystem ParticleFxPrefab;
        [SerializeField]
        internal bool BlockInteractions = true;
        /// <summary>
        /// Elapsed time, reset by StartStep and advanced only by TimeCoroutine.
        /// </summary>
        private float _timer = 0f;
        private ParticleSystem _particleFx;


        internal override void StartStep()
        {
            base.StartStep();
            _timer = 0;

            if (BlockInteractions)
            {
                GameManager.SetClickBlock(true, true);
            }

            // Started by name so OnClick can stop it with the same string.
            StartCoroutine("TimeCoroutine");

            if (ClickToContinue)
            {
                // Removing before adding keeps OnClick subscribed once if the step restarts.
                InputManager.Click -= OnClick;
                InputManager.Click += OnClick;
            }

            // The effect spawns at the object's world position without a parent, so it does not
            // follow the object.
            if (ObjectToShow == null || ParticleFxPrefab == null)
                return;

            var uiWidget = ObjectToShow.GetComponent<UIWidget>();

            if (uiWidget != null)
            {
                _particleFx = Instantiate(
                    ParticleFxPrefab,
                    uiWidget.transform.position,
                    Quaternion.identity);

                if (_particleFx == null)
                    return;
            }
            else
            {
                _particleFx = Instantiate(
                    ParticleFxPrefab,
                    ObjectToShow.transform.position,
                    Quaternion.identity);

                if (_particleFx == null)
                    return;
            }

            _particleFx.GetComponent<ParticleSystem>().Play();
        }


        /// <summary>
        /// Any click ends the step wherever it lands; the timer stops, so the condition stays
        /// unmet.
        /// </summary>
        void OnClick(Vector3 mousePos)
        {
            StopCoroutine("TimeCoroutine");
            InputManager.Click -= OnClick;

            TutorialManager.ClickedOnStepTarget();
        }


        /// <summary>
        /// Clears the click block even when BlockInteractions was false, and unsubscribes OnClick
        /// in case no click came.
        /// </summary>
        internal override void EndStep()
        {
            base.EndStep();
            InputManager.Click -= OnClick;
            GameManager.SetClickBlock(false, false);

            if (_particleFx != null)
            {
                Destroy(_particleFx.gameObject);
            }
        }

        IEnumerator TimeCoroutine()
        {
            while (_timer < Time)
            {
                // Adds the fixed step each physics tick, e.g. 0.02 s per tick reaches a Time of 1
                // after 50 ticks; the time scale is applied to this wait, unless IgnoreTimescale is
                // set, which counts unscaled frame time instead.
                _timer += IgnoreTimescale ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.fixedDeltaTime;
                yield return IgnoreTimescale ? null : new WaitForFixedUpdate();
            }
        }


        /// <summary>
        /// True once the timer reaches Time, e.g. Time 2 after 100 physics ticks of 0.02 s.
        /// </summary>
        internal override bool CheckCondition()
        {
            return _timer >= Time;
        }
    }
}
