/*
 * Unity view that makes an artist wander between waypoints and handles clicks on the artist and on
 * its pins. The behaviour loops through a small state machine. FixedUpdate starts the Wait
 * coroutine whenever the state is Idle. Wait sleeps for a random time and then starts GoAround,
 * which walks to another waypoint and sets Idle again. Coroutines are started by name, so
 * SetInspected and the pin handlers can stop them with StopCoroutine by the same strings. Click
 * handlers raise events so outside listeners can react.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Characters.Artists
{
    internal class ArtistView : CircusCharacterView
    {
        public delegate void ClickOnPin(ArtistView view);
        protected enum State
        {
            Idle,
            Walk,
            Wait,
            Inspected
        }

        /// <summary>
        /// Units per second. GoAround divides this by the leg length to get a lerp fraction per
        /// second: a 0.9-unit leg gives 0.5 per second, so about 2 seconds.
        /// </summary>
        const float Movementspeed = 0.45f;
        /// <summary>
        /// Degrees per second. Divided by the turn angle, a 120° turn gives 2 per second, so about
        /// half a second.
        /// </summary>
        const float Turnspeed = 240f;

        /// <summary>
        /// World positions copied when SetWaypoints runs; moving the source transforms later has no
        /// effect.
        /// </summary>
        private Vector3[] _waypoints;
        /// <summary>
        /// Last waypoint reached, excluded from the next pick. It starts at Vector3.zero, so the
        /// first Remove only drops a waypoint that sits at the origin.
        /// </summary>
        private Vector3 _actualWaypoint;

        protected State ActualState;

        public event ClickOnPin OnTraningCompleted;
        public event ClickOnPin OnShowNeeds;

        public event ClickOnPin OnClickNeedForPremium;

        public void SetWaypoints(params Transform[] param)
        {
            // A null or empty call keeps whatever waypoints were set before.
            if (param == null || param.Length <= 0)
                return;

            _waypoints = new Vector3[param.Length];

            for (var i = 0; i < param.Length; i++)
            {
                _waypoints[i] = param[i].position;
            }
        }

        public void SetInspected()
        {
            // Stopping both named coroutines breaks the wander loop, and Inspected is not Idle, so
            // FixedUpdate does not restart it.
            StopCoroutine("GoAround");
            StopCoroutine("Wait");

            ActualState = State.Inspected;
            var anim = GetComponent<Animator>();
            if (anim == null)
                return;
            anim.SetBool("Running", false);
        }

        public void SetIdle()
        {
            // The next FixedUpdate sees Idle and schedules a fresh Wait.
            ActualState = State.Idle;
            var anim = GetComponent<Animator>();
            if (anim == null)
                return;
            anim.SetBool("Running", false);
        }

        public override void OnClick()
        {
            // The camera position is stored only when the camera is not already busy, so an
            // ongoing camera move does not overwrite the saved spot.
            if (!CameraController.IsInAction)
            {
                CameraController.StorePosition();
            }

            // The building is matched to this view through the shared ID. In build mode, outside
            // the tutorial, a click selects the building for moving instead of running its action.
            var building = BuildingManager.Buildings.Find(b => b.Data.ID == base.ID);
            if (GameManager.ActualGameState == GameManager.GameState.Build && building.InTutorial == false)
            {
                GameManager.BuildModeSelect(building as BuildingMoveable);
                return;
            }
            building.Action();
        }

        public override void OnClickTrainedView()
        {
            if (TrainingDisplay != null)
            {
                ObjectInfoDisplayManager.DestroyDisplay(TrainingDisplay);
            }

            if (OnTraningCompleted != null)
                OnTraningCompleted(this);

            // Freezes the wander loop, plays the special animation, then resumes wandering through
            // Wait after 8–20 seconds.
            SetInspected();
            PlayAnimation("Special", 0.01f);
            StartCoroutine("Wait", Random.Range(8f, 20f));
        }

        protected override void OnClickNeedPin()
        {
            ObjectInfoDisplayManager.DestroyDisplay(NeedDisplay);
            NeedDisplay = null;

            var particle = Instantiate(ArtistManager.JoyParticleFx) as ParticleSystem;
            // The particle keeps its prefab height but takes the artist's x and z. The attached
            // Destroyer is initialised with 3 seconds.
            particle.transform.position = new Vector3(transform.position.x, particle.transform.position.y, transform.position.z);
            var dest = particle.gameObject.AddComponent<Destroyer>();
            dest.Initialize(3f);

            if (OnShowNeeds != null)
                OnShowNeeds(this);

            var anim = GetComponent<Animator>();
            anim.SetBool("Running", false);
            StopCoroutine("Wait");
            StopCoroutine("GoAround");
            // After stopping both coroutines, Idle lets FixedUpdate begin a new wait cycle from
            // here.
            SetIdle();
        }

        protected override void OnClickNeedForPremiumPin()
        {
            if (NeedDisplayForPremium != null)
                ObjectInfoDisplayManager.DestroyDisplay(NeedDisplayForPremium);

            if (OnClickNeedForPremium != null)
                OnClickNeedForPremium(this);
        }

        protected virtual IEnumerator GoAround()
        {
            // At least two waypoints are needed, because the current one is removed before
            // picking.
            if (_waypoints == null)
                yield break;

            if (_waypoints.Length <= 1)
                yield break;

            ActualState = State.Walk;

            var anim = GetComponent<Animator>();
            if (anim == null)
                yield break;

            anim.SetBool("Running", true);

            List<Vector3> waypoints = new List<Vector3>(_waypoints);
            waypoints.Remove(_actualWaypoint);

            // Random.Range with int bounds excludes the maximum, so any remaining waypoint can be
            // picked.
            var newWaypoint = waypoints[Random.Range(0, waypoints.Count)];
            var endRotation = Quaternion.LookRotation(newWaypoint - transform.position);
            var startRotation = transform.rotation;
            var startPoint = transform.position;
            var rotationTime = 0.0f;
            var angle = Quaternion.Angle(transform.rotation, endRotation);
            var rotationSpeed = Turnspeed / angle;
            var movementTime = 0.0f;
            var movementSpeed = Movementspeed / Vector3.Distance(startPoint, newWaypoint);

            // Turning and moving run together until the heading is within 0.08°. movementTime
            // keeps growing, so the second loop continues the same lerp without a jump.
            do
            {
                transform.rotation = Quaternion.Lerp(startRotation, endRotation, Mathf.Clamp01(rotationTime));
                rotationTime = rotationTime + Time.deltaTime * rotationSpeed;
                transform.position = Vector3.Lerp(startPoint, newWaypoint, Mathf.Clamp01(movementTime));
                movementTime = movementTime + Time.deltaTime * movementSpeed;
                yield return new WaitForEndOfFrame();
                angle = Quaternion.Angle(transform.rotation, endRotation);
            } while (angle >= 0.08f);

            // Clamp01 pins the lerp at the target once movementTime reaches 1. Unity's Vector3
            // inequality is approximate, so the loop ends there.
            do
            {
                transform.position = Vector3.Lerp(startPoint, newWaypoint, Mathf.Clamp01(movementTime));
                movementTime = movementTime + Time.deltaTime * movementSpeed;
                yield return new WaitForEndOfFrame();
            } while (transform.position != newWaypoint);

            _actualWaypoint = newWaypoint;

            // Idle hands control back to FixedUpdate, which schedules the next wait.
            ActualState = State.Idle;

            anim.SetBool("Running", false);
        }

        protected virtual IEnumerator Wait(float time)
        {
            // State Wait keeps FixedUpdate from starting a second Wait while this one sleeps.
            ActualState = State.Wait;
            yield return new WaitForSeconds(time);
            StartCoroutine("GoAround");
        }

        void FixedUpdate()
        {
            if (ActualState == State.Idle)
            {
                // StartCoroutine runs Wait up to its first yield at once, so the state leaves Idle
                // in the same step and only one Wait is started.
                float value = Random.Range(5f, 20f);
                StartCoroutine("Wait", value);
            }
        }

        void Awake()
        {
            // Starting in Wait keeps the artist still until SetIdle is called or a walk finishes.
            ActualState = State.Wait;
        }
    }
}
