using UnityEngine;
using UnityEngine.Analytics;
using System;
using Assets.Scripts.Objects.Zirkus.Buildings;
using Random = UnityEngine.Random;

/// <summary>
/// Teaser for dolphin pond
/// </summary>
public class DolphinTeaser : Building {
    /// <summary>Reference to exhibition part that is always present</summary>
    public GameObject PersistentPartPrefab;
    /// <summary>Reference to teaser part that gets removed once dolphin pond is built</summary>
    public GameObject TeaserPartPrefab;
    /// <summary>Reference to teaser animator</summary>
    private Animator animator;
    /// <summary>
    /// Radian value to rotate toward main camera
    /// </summary>
    [SerializeField]
    private float rotationYAxeOffset;
    /// <summary>Reference to instantiated teaser gameobject</summary>
    private GameObject _teaserGameObject;

    /// <summary>
    /// Called when building is about to be initialized by game
    /// </summary>
    protected override void Awake() {
        // base.Awake is not called here; the teaser shows itself at once.
        Show();
    }

    /// <summary>
    /// Show model
    /// </summary>
    public void Show() {
        IsEnabled = true;

        // Calling Show again does not create a second teaser model.
        if (_teaserGameObject != null) {
            return;
        }

        _teaserGameObject = Instantiate(TeaserPartPrefab);
        // Passing false keeps the prefab's local position, so the model sits relative to the
        // teaser.
        _teaserGameObject.transform.SetParent(transform, false);
        _teaserGameObject.SetActive(true);

        animator = _teaserGameObject.GetComponentInChildren<Animator>();
        animator.Play("Idle");
    }

    /// <summary>
    /// Hide model
    /// </summary>
    public void Hide() {
        IsEnabled = false;

        if (_teaserGameObject == null) {
            return;
        }

        // Destroy runs at the end of the frame, so the null check in Show catches the model only
        // once it is gone.
        Destroy(_teaserGameObject);
    }

    private void Update() {
        if(this._teaserGameObject != null && CameraController.TheCamera != null) {
            var euler = this._teaserGameObject.transform.localEulerAngles;
            // Only the y rotation from LookAt is kept, plus the offset, so the teaser turns toward
            // the camera without tilting.
            this._teaserGameObject.transform.LookAt(CameraController.TheCamera.transform);
            _teaserGameObject.transform.localEulerAngles = new Vector3(euler.x, _teaserGameObject.transform.localEulerAngles.y + rotationYAxeOffset, euler.z);
        }

    }
}
