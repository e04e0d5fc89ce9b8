/*
 * Shows a teaser model as a child of this building in the player's own village and hides it while
 * a friend's village is visited. Show and Hide set IsEnabled and create or destroy the single
 * teaser instance. Each frame, Update turns the teaser toward the camera around Y only, adds a
 * fixed yaw offset, and pins its Quad child's height to 0.05.
 */
using UnityEngine;

public class BuildingBoothTeaser : Building
{
    public int BoothBuildingID;
    public GameObject PersistentPartPrefab;
    public GameObject TeaserPartPrefab;
    [SerializeField] private float rotationYAxeOffset;

    private GameObject _teaserGameObject;
    private GameObject _shadowGameObject;

    protected override void Awake() {
        if(GameManager.ActualVisitedFriendID != null) {
            Hide();
        } else{
            Show();
        }
    }

    public void Show() {
        IsEnabled = true;

        // This guard keeps repeated Show calls from creating a second teaser.
        if(_teaserGameObject != null) {
            return;
        }

        _teaserGameObject = Instantiate(TeaserPartPrefab);
        _teaserGameObject.transform.SetParent( this.transform, false );
        _teaserGameObject.SetActive( true );
        _shadowGameObject = _teaserGameObject.transform.Find("Quad").gameObject;
    }

    public void Hide() {
        IsEnabled = false;

        if(_teaserGameObject == null) {
            return;
        }
        Destroy(_teaserGameObject);
    }

    private void Update() {
        if(_teaserGameObject != null && CameraController.TheCamera != null) {
            // The original X and Z angles are saved so that only the yaw follows the camera.
            var temporaryVec = _teaserGameObject.transform.localEulerAngles;
            _teaserGameObject.transform.LookAt(CameraController.TheCamera.transform);
            _teaserGameObject.transform.localEulerAngles = new Vector3(temporaryVec.x, _teaserGameObject.transform.localEulerAngles.y + rotationYAxeOffset, temporaryVec.z);
            _shadowGameObject.transform.position = new Vector3(_shadowGameObject.transform.position.x, 0.05f, _shadowGameObject.transform.position.z);
        }
    }
}
