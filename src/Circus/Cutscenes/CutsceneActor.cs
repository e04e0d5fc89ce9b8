/*
 * Extends the base cutscene with actors that ride on animated anchors, pairing Actors[i] with
 * Anchors[i]. On start it saves each actor's parent and pose, moves the anchor onto the actor and
 * parents the actor under it. On end it restores each saved parent and pose before the base
 * teardown runs. The remaining methods are entry points that drive the camera, the tent pin and
 * the music through static managers.
 */
using Circus.Dialogs;
using Circus.Tutorials;
using UnityEngine;
using UnityEngine.Events;

namespace Circus.Cutscenes
{
    public class CutsceneActor : Cutscene
    {
        [SerializeField]
        internal GameObject[] Actors;

        [SerializeField]
        internal Transform[] Anchors;

        /// <summary>
        /// Snapshot of an actor's parent, world position, world rotation and local scale, taken
        /// before the actor is reparented to an anchor.
        /// </summary>
        private struct TransformData
        {
            public Transform Parent;
            public Vector3 Position;
            public Quaternion Rotation;
            public Vector3 Scale;

            public void Set(Transform other)
            {
                Parent = other.transform.parent;
                Position = other.transform.position;
                Scale = other.transform.localScale;
                Rotation = other.transform.rotation;
            }

            public void Get(Transform other)
            {
                other.position = Position;
                other.localScale = Scale;
                other.rotation = Rotation;
                // Reparenting last, with worldPositionStays true, restores the old parent while
                // keeping the pose just written.
                other.SetParent(Parent, true);
            }
        }

        /// <summary>
        /// Holds one slot per anchor; slots for pairs whose anchor is the actor itself stay default
        /// and are never read.
        /// </summary>
        private TransformData[] _oldTransformDatas;

        private UIObjectInfoDisplay _pin;

        internal override void StartCutscene()
        {
            _oldTransformDatas = new TransformData[Anchors.Length];
            for (int i = 0; i < Anchors.Length; i++)
            {
                // An actor that is its own anchor needs no move and no snapshot.
                if (Anchors[i].transform == Actors[i].transform)
                {
                    continue;
                }

                _oldTransformDatas[i].Set(Actors[i].transform);

                // Moving the anchor onto the actor first means that parenting with the world
                // position kept leaves the actor at zero local offset from the anchor.
                Anchors[i].position = Actors[i].transform.position;

                Actors[i].transform.SetParent(Anchors[i], true);
            }

            // Runs after reparenting, so the toggled objects and OnStart listeners already see the
            // actors under their anchors; the Start trigger fires last.
            base.StartCutscene();

            AnimatorComponent.SetTrigger("Start");
        }
        
        private void SetActorsActive(bool active)
        {
            foreach (var obj in Actors)
            {
                obj.SetActive(active);
            }
        }

        private void EndStepTrigger()
        {
            EndCutscene();
        }

        internal void ShowTentPin()
        {
            // The pin follows the first EnabledObjects entry, so that array must be non-empty
            // here.
            _pin = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(EnabledObjects[0].transform, 0);
            _pin.ChangeButtonEvent(new EventDelegate(OnClickPin));
            _pin.SetMoveAction(new Vector3(0f, 1.25f, 0f), 1f, false);
            _pin.OnlyMoveWhileUserInput = false;
        }

        internal void OnClickPin()
        {
            if (_pin != null)
            {
                ObjectInfoDisplayManager.DestroyDisplay(_pin);
            }
            EnabledObjects[0].transform.GetComponent<Animator>().Play("Disappear");
            // The object is destroyed 1.2 seconds later, after the Disappear state has been
            // started.
            Destroy(EnabledObjects[0], 1.2f);

			AnimatorComponent.SetTrigger("SpawnTent");
        }

        internal override void EndCutscene()
        {
            // Every slot is restored except those skipped in StartCutscene, which hold no
            // snapshot.
            for (int i = 0; i < Anchors.Length; i++)
            {
                if (Anchors[i].transform == Actors[i].transform)
                {
                    continue;
                }

                _oldTransformDatas[i].Get(Actors[i].transform);
            }

            base.EndCutscene();
        }
        
        internal void CameraFollowTargetNearLerping(int anchorNumber)
        {
            // Each Lerping variant differs from its plain counterpart only by passing true as the
            // last argument; near, middle and far use 4, 6 and 10 for both float arguments.
            CameraController.FollowTarget(Anchors[anchorNumber], 4f, 4f, 20, true);
        }

        internal void CameraFollowTargetNear(int anchorNumber)
        {
            CameraController.FollowTarget(Anchors[anchorNumber], 4f, 4f, 20, false);
        }

        internal void CameraFollowTargetMiddleLerping(int anchorNumber)
        {
            CameraController.FollowTarget(Anchors[anchorNumber], 6f, 6f, 10, true);
        }

        internal void CameraFollowTargetFarLerping(int anchorNumber)
        {
            CameraController.FollowTarget(Anchors[anchorNumber], 10f, 10f, 10, true);
        }

        internal void CameraFollowTargetMiddle(int anchorNumber)
        {
            CameraController.FollowTarget(Anchors[anchorNumber], 6f, 6f, 10, false);
        }

        internal void CameraFollowTargetFar(int anchorNumber)
        {
            CameraController.FollowTarget(Anchors[anchorNumber], 10f, 10f, 10, false);
        }
        
        internal void StopCameraFollowing()
        {
            CameraController.StopFollowing();
        }

        internal void CameraToTotal()
        {
            CameraController.MoveToPoint(new Vector3(-4f, CameraController.MaxHeight, -4f), Quaternion.Euler(0f, 45f, 0f), 1.5f, true);
            AudioPlaylistManager.PlayClip("BGM_01_V2");
        }

        protected internal override void Start()
        {
            // Debug.Break pauses the editor player, so a mismatched setup is caught before
            // StartCutscene indexes Actors by the length of Anchors.
            if (Actors != null && Anchors != null && Actors.Length != Anchors.Length)
            {
                Debug.LogError("More actors when anchors!");
                Debug.Break();
            }

            base.Start();
        }
    }
}
