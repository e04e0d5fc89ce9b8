/*
 * Plays a fixed sequence of cutscenes once, at the start of a new game, and then hands control
 * back to the game. Awake stores the scene's manager in a static field that every static method
 * uses, so Awake must run before Initialize or any start call. Initialize plays from the first
 * cutscene only when the stored PlayerPrefs flag is 0 and the player has no experience; otherwise
 * it destroys the manager and its cutscenes. Buildings are disabled while a cutscene plays; after
 * the last one they are enabled again, the current tutorial starts and the flag is stored as 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Circus.Cutscenes
{
    public class CutsceneManager : MonoBehaviour
    {
        #region inspector

        public List<Cutscene> Cutscenes;

        #endregion

        #region public

        public static void StartCutscene(int cutscene)
        {
            BuildingManager.Buildings.ForEach((b) =>
            {
                b.IsEnabled = false;
            });

            if (cutscene < 0 || cutscene >= _instance.Cutscenes.Count)
            {
                Debug.LogWarning("Cutscene not found!");
                return;
            }

            _actCutsceneNumber = cutscene;
            _instance.Cutscenes[cutscene].StartCutscene();
        }

        public static void EndCutscene(Cutscene cutscene)
        {
            CutsceneManager.NextCutscene();
        }

        public static void NextCutscene()
        {
            // The index is advanced before the comparison: with 3 cutscenes, finishing index 2
            // makes it 3, which is not below the count, so the sequence ends.
            if(_instance.Cutscenes.Count > ++_actCutsceneNumber)
            {
                CutsceneManager.StartCutscene(_actCutsceneNumber);
            }
            else
            {
                _instance.Dispose();

                BuildingManager.Buildings.ForEach((b) =>
                {
                    b.IsEnabled = true;
                });

                Tutorials.TutorialManager.StartCurrentTutorial();

                // With the flag at 1, Initialize disposes the manager on later launches instead of
                // playing again.
                PlayerPrefs.SetInt(CutsceneIdentifier, 1);
            }
        }

        #endregion

        #region private

        private const string CutsceneIdentifier = "CutsceneID";
        private static CutsceneManager _instance = null;

        private void Awake()
        {
            _instance = this;
        }

        private void Dispose()
        {
            foreach (Cutscene c in _instance.Cutscenes)
            {
                Destroy(c.gameObject);
            }

            Destroy(this.gameObject);
        }

        #endregion

        #region debug

        public static void DeletePrefs()
        {
            PlayerPrefs.DeleteKey(CutsceneIdentifier);
        }

        #endregion

        /// <summary>
        /// Index of the playing cutscene; NextCutscene advances it.
        /// </summary>
        private static int _actCutsceneNumber = 0;

        public static bool Initialize()
        {
            int currentCutscene = PlayerPrefs.GetInt(CutsceneIdentifier, 0);
            // Both conditions must hold, so a player with experience skips the cutscenes even when
            // no flag is stored.
            if(currentCutscene == 0 && GameManager.Player.Experience == 0)
            {
                CameraController.CameraTransform.position = new Vector3(14.8f, 10.2f, -6.66f);
                StartCutscene(currentCutscene);
                return true;
            }
            else
            {
                _instance.Dispose();
                return false;
            }
        }
    }
}
