/*
 * Runs a balloon minigame at a building. It spawns balloon views from JSON data, pairs each view
 * with a model in a shared static dictionary, and ends the round once the balloons are gone. The
 * static members work through the instance stored in Awake, so SpawnBalloons needs Awake to have
 * run first. The spawn coroutine hides the HUD, stores and moves the camera, and keeps the
 * balloons paused until the hint dialog has been continued once, a choice that is saved in
 * PlayerPrefs. When the dictionary empties through destroyed views, or the separate counter falls
 * to zero through collect callbacks, EndMinigame restores the camera, HUD and click layers.
 */
using System;
using System.Collections;
using System.Linq;
using Circus.Dialogs;
using JsonWorkaround;
using UnityEngine;

namespace Characters.Balloons
{
    public class BalloonManager : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private GameObject _explodeBalloonFx;
        [SerializeField]
        private BalloonView[] _balloonViewPrefabs;
        [SerializeField]
        private AnimationCurve _ballonFlyingCurve;
        [SerializeField]
        private ParticleSystem _heartParticleSystem;
        #endregion

        public AudioClip soundCollect;

        #region Fields
        private static BalloonManager _instance;
        /// <summary>
        /// Created fresh each round and set to null by EndMinigame, so the handlers that run after
        /// a round can find it null.
        /// </summary>
        private static System.Collections.Generic.Dictionary<BalloonView, BalloonModel> _viewModelDic;
        /// <summary>
        /// Loaded from PlayerPrefs in Awake. Once it is true, balloons start unpaused and the hint
        /// loop exits.
        /// </summary>
        private bool _receivedHint;
        private const string ReceivedHintKey = "dialog_balloons";
        private ParticleSystem _happyParticleSystem;
        /// <summary>
        /// Counts every stored view, including views whose model is null.
        /// </summary>
        static int _balloonsleft;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Read through the static instance, so it needs Awake to have run.
        /// </summary>
        public static AnimationCurve BallonFlyingCurve { get { return _instance._ballonFlyingCurve; } }

        public static bool MinigameActive { get; private set; }

        static BalloonView.Action _cachedAction1;
        static BalloonView.Action _cachedAction2;
        static BalloonView.Action _cachedAction3;
        static BalloonView.Action _cachedAction4;

        internal static GameObject ExplodeParticleFx
        {
            get
            {
                return _instance._explodeBalloonFx;
            }
        }

        #endregion
        /// <summary>
        /// Points the last selected transform at the building, then hands the work to the instance
        /// coroutine. A call made while a round is running still changes that transform, but the
        /// coroutine stops at once.
        /// </summary>
        public static void SpawnBalloons(Vector3 position, JsonArray balloonData, int buildingId)
        {
            GameManager.LastSelectedTransform = BuildingManager.GetBuilding(buildingId).transform;
            _instance.StartCoroutine(_instance.InstanceSpawnBalloons(position, balloonData, buildingId));
        }

        /// <summary>
        /// Removing each handler before adding it means a repeated call leaves the view with one
        /// subscription, not two.
        /// </summary>
        private static void SubscribeView(BalloonView view)
        {
           
               view.OnDestroyed -= DestroyBalloon;
               view.OnDestroyed += DestroyBalloon;
               view.OnCollected -= CollectBalloon;
               view.OnCollected += CollectBalloon;
        }

        /// <summary>
        /// The explosion effect always plays. Only a live dictionary is updated, and removing the
        /// last view ends the round.
        /// </summary>
        private static void DestroyBalloon(BalloonView view)
        {
            Instantiate(_instance._explodeBalloonFx, view.transform.position, Quaternion.identity);
            // After EndMinigame has cleared the dictionary, a late destroy only plays its effect
            // and cannot end the round a second time.
            if (_viewModelDic == null)
                return;
            _viewModelDic.Remove(view);

            if (_viewModelDic.Count == 0)
            {
                EndMinigame();
            }
        }

        /// <summary>
        /// Collects only when the view maps to a non-null model: the model collects, the sound
        /// plays and the bonus is reported with the model's ids. An unmapped view, or one with a
        /// null model, only logs a warning.
        /// </summary>
        private static void CollectBalloon(BalloonView view)
        {
            BalloonModel model;

            if (_viewModelDic.TryGetValue(view, out model) && model != null)
            {
                model.Collect();
                AudioManager.PlaySound(_instance.soundCollect, 1f, false);
                CircusCharacterNetworkRequests.CollectBonus(model.BalloonId, model.BuildingId);
            }
            else
            {
                Debug.LogWarning("No Balloon Model found!");
            }
        }

        /// <summary>
        /// Scans the dictionary in a linear pass. If no entry holds the model, the default pair's
        /// Key is null.
        /// </summary>
        internal static BalloonView GetViewFromModel(BalloonModel model)
        {
            return _viewModelDic.FirstOrDefault(kvp => kvp.Value == model).Key;
        }


        private IEnumerator InstanceSpawnBalloons(Vector3 position, JsonArray balloonData, int buildingId)
        {
            // The flag is set before the first yield, so a second call made during the spawn wait
            // also stops here.
            if (MinigameActive)
            {
                yield break;
            }

            MinigameActive = true;

            //spawn extra particles...
            _happyParticleSystem = Instantiate(
                _instance._heartParticleSystem,
                position,
                Quaternion.Euler(new Vector3(270, 0, 0))
            );

            // Clicks are limited to the Interactable layer until EndMinigame resets the layers.
            GameManager.SetClickLayer(LayerMask.NameToLayer("Interactable"));

            // Set the game to minigamemode and zoom the camera in
            GameManager.HideHUDs(true, true, true);
            GameManager.GetGUIElement<GUIActionBar>().Close();
            // Stores the camera position before centering, so that EndMinigame can move back to
            // it.
            CameraController.StorePosition();
            CameraController.CenterOnPoint(position.xz(), 1f, 7f);

            ObjectInfoDisplayManager.DeactivateAllDisplays();

            _viewModelDic = new System.Collections.Generic.Dictionary<BalloonView, BalloonModel>();

            var firstBalloon = UnityEngine.Random.Range(0, _instance._balloonViewPrefabs.Length);
            var offset = 0;
            _balloonsleft = 0;
            foreach (JsonObject balloon in balloonData)
            {
                // Instantiate a Balloon
                var prefabs = _instance._balloonViewPrefabs;
                // offset stays 0, so each balloon takes the next prefab in order from a random start.
                // For example, with 3 prefabs and a start of 2, the order is 2, 0, 1, 2. The
                // prefab array must not be empty, or the modulo divides by zero.
                var view = Instantiate(prefabs[(firstBalloon++ + offset) % _instance._balloonViewPrefabs.Length], position + new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0.2f, UnityEngine.Random.Range(-0.5f, 0.5f)), Quaternion.identity);

                // Set the parameters for the view
                if (view == null)
                    continue;
                
                // The view's time runs 5 seconds shorter than the given limit, so a timelimit of
                // 30 starts it at 25.
                view.StartBalloon((float) balloon.GetDouble("timelimit").Value - 5);
                // Clicks stay off during the 0.8 second wait below.
                view.CanClick = false;

                SubscribeView(view);

                // Create the corresponding model and store it
                BalloonModel balloonModel = null;

                // A type other than money, item or points leaves the model null. The view is still
                // stored and counted, and the hint handlers only unpause it.
                if (String.Equals(balloon.GetString("type"), "money"))
                {
                    balloonModel = new MoneyBalloonModel(balloon.GetInt("amount").Value, balloon.GetInt("bonusID").Value, buildingId);
                }
                else if (String.Equals(balloon.GetString("type"), "item"))
                {
                    balloonModel = new ItemBalloonModel(balloon.GetInt("typeID").Value, balloon.GetInt("bonusID").Value, buildingId, balloon.GetInt("amount").Value);
                }
                else if (String.Equals(balloon.GetString("type"), "points"))
                {
                    balloonModel = new PointBalloonModel(balloon.GetInt("bonusID").Value, buildingId, balloon.GetInt("amount").Value);
                }
                

                _viewModelDic.Add(view, balloonModel);
                _balloonsleft++;
            }

            // After the wait, views stay paused while the hint is still unseen.
            yield return new WaitForSeconds(0.8f);

            foreach (BalloonView balloonView in _viewModelDic.Keys)
            {
                balloonView.Paused = !_receivedHint;
                balloonView.CanClick = true;
            }

            // Hint
            DialogManager.OnContinue -= OnClick;
            DialogManager.OnContinue += OnClick;

            var dialogShown = false;
            // Shows the dialog once and then checks the flag every 2 seconds. It exits only when
            // an OnClick handler sets the flag.
            while (!_instance._receivedHint)
            {
                if (!dialogShown)
                {
                    DialogManager.ShowDialog(new Dialog()
                    {
                        DialogInBackground = false,
                        DialogType = Dialog.DialogTypes.SmallLeftMonkey,
                        TransKeyMain = "hint_Balloons",
                        DialogMode = Dialog.InteractionMode.TapToContinue
                    }, false);
                    dialogShown = true;
                }
                yield return new WaitForSeconds(2f);
            }


            // Unsubscribes again in case the loop exited without the continue handler, then closes
            // the dialog.
            DialogManager.OnContinue -= OnClick;
            DialogManager.CloseDialog();
        }

        /// <summary>
        /// Records the hint as seen and saves it. It unpauses every view but enables clicks only on
        /// views that have a model, then closes the dialog and plays the heart particles.
        /// </summary>
        private void OnClick(Vector3 pos)
        {
            InputManager.Click -= OnClick;
            _receivedHint = true;
            PlayerPrefs.SetInt(ReceivedHintKey, 1);
            foreach (BalloonView balloonView in _viewModelDic.Keys)
            {
                balloonView.Paused = false;
                if (_viewModelDic[balloonView] != null)
                {
                    balloonView.CanClick = true;
                }
            }
            DialogManager.CloseDialog();

            if (_happyParticleSystem != null)
            {
                _happyParticleSystem.Play();
            }
        }

        /// <summary>
        /// The dialog-continue handler. It unsubscribes itself, so a single continue unlocks the
        /// balloons; the spawn coroutine closes the dialog.
        /// </summary>
        private void OnClick()
        {
            DialogManager.OnContinue -= OnClick;
            _receivedHint = true;
            PlayerPrefs.SetInt(ReceivedHintKey, 1);
            foreach (BalloonView balloonView in _viewModelDic.Keys)
            {
                balloonView.Paused = false;
                if (_viewModelDic[balloonView] != null)
                {
                    balloonView.CanClick = true;
                }
            }

            if (_happyParticleSystem != null)
            {
                _happyParticleSystem.Play();
            }
        }

        /// <summary>
        /// MinigameActive and the dictionary are cleared first. After that, DestroyBalloon and
        /// OnCollectCallback can no longer end this round a second time.
        /// </summary>
        private static void EndMinigame()
        {
            GameManager.ResetClickLayers();
            MinigameActive = false;

            _viewModelDic = null;

            if(_instance._happyParticleSystem != null)
            {
                Destroy(_instance._happyParticleSystem.gameObject);
            }

            ObjectInfoDisplayManager.ActivateAllDisplays();
            CameraController.MoveToStoredPosition(1.2f);
            GameManager.GetGUIElement<GUIActionBar>().Open();
            // Set the game back to normal mode and show the HUDs again
            GameManager.ShowHUDs();
        }

        /// <summary>
        /// The saved value is 1 once the hint has been continued.
        /// </summary>
        private void Awake()
        {
            _instance = this;
            _receivedHint = PlayerPrefs.GetInt(ReceivedHintKey, 0) == 1;
        }

        /// <summary>
        /// Removes only the saved key. The in-memory flag stays as it is until the next Awake reads
        /// PlayerPrefs again.
        /// </summary>
        public static void DeleteData()
        {
            PlayerPrefs.DeleteKey(ReceivedHintKey);
        }

        public static void OnCollectCallback()
        {
            // This counter is kept separately from the dictionary, so either path can end the
            // round. Going to zero or below ends it if it is still running.
            _balloonsleft--;

            // With 3 balloons, three callbacks take the counter from 3 down to 0 and end the
            // round. If destroyed views already emptied the dictionary, MinigameActive is false
            // and nothing more happens.
            if (_balloonsleft <= 0 && MinigameActive)
            {
                EndMinigame();
            }
        }
    }
}
