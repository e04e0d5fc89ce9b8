/*
 * Moves a single ship along a list of arrive waypoints to an anchor point, keeps it idle there,
 * then sends it along the leave waypoints and hides it. Arrive, Leave and Anchor are the entry
 * points; each sets shipState, and Update then advances through the waypoints for that state. Idle
 * and Move switch between the two sets of visible objects, the animator speed and the looping move
 * sound. The money and cargo objects show what the ship is carrying.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Ship : MonoBehaviour
{
    public enum ShipState
    {
        Nothing,
        Idle,
        Arrive,
        Leave
    }

    public static Ship instance;

    [SerializeField]
    private Animator animator;
    [SerializeField]
    private List<Transform> arriveWaypoints;
    [SerializeField]
    private List<Transform> leaveWaypoints;

    [SerializeField]
    private List<GameObject> objectsIdle;
    [SerializeField]
    private List<GameObject> objectsMove;
    [SerializeField]
    private List<GameObject> objectsMoney;
    [SerializeField]
    private List<GameObject> objectsCargo;

    [SerializeField]
    private AudioClip soundShipArrived;
    [SerializeField]
    private AudioClip soundShipMove;

    public ShipState shipState;

    private int waypointIndex;
    private Transform trans;

    private void Awake()
    {
        trans = transform;
        // Each Awake overwrites the static reference, so the ship that woke most recently is the
        // one reachable through instance.
        instance = this;
    }

    public void Arrive()
    {
        gameObject.SetActive(true);
        // Starts at the first arrive waypoint and heads for index 1, so the arrive list needs at
        // least two entries.
        trans.position = arriveWaypoints[0].position;
        waypointIndex = 1;
        shipState = ShipState.Arrive;
        Move();

        objectsMoney.ForEach(obj => obj.SetActive(true));
        objectsCargo.ForEach(obj => obj.SetActive(false));
    }

    public void Leave(bool withCargo)
    {
        // Leaving starts from wherever the ship is, steering toward leave waypoint 0 without
        // jumping there.
        waypointIndex = 0;
        shipState = ShipState.Leave;
        Move();

        objectsMoney.ForEach(obj => obj.SetActive(!withCargo));
        objectsCargo.ForEach(obj => obj.SetActive(withCargo));
    }

    public void Anchor()
    {
        gameObject.SetActive(true);
        shipState = ShipState.Idle;
        Idle();

        objectsMoney.ForEach(obj => obj.SetActive(true));
        objectsCargo.ForEach(obj => obj.SetActive(false));

        gameObject.GetComponent<AudioSource>().Stop();

        // The arrival sound is skipped until GameManager.GameInitialized is true.
        if (GameManager.GameInitialized)
        {
            AudioManager.PlaySound(soundShipArrived, 1f, false);
        }
    }

    public void AtHome()
    {
        // When AtHome is called during Leave, it does nothing. Update sets the state to Nothing
        // before calling it at the end of the leave route, so the ship is hidden there.
        if (shipState != ShipState.Leave)
        {
            gameObject.SetActive(false);
            gameObject.GetComponent<AudioSource>().Stop();
        }
    }

    private void Idle()
    {
        objectsIdle.ForEach(obj => obj.SetActive(true));
        // Idle objects start at 0.7 scale. Update grows them by 0.1 per second until the x scale
        // reaches 1, which takes about 3 seconds.
        objectsIdle.ForEach(obj => obj.transform.localScale = Vector3.one * 0.7f);
        objectsMove.ForEach(obj => obj.SetActive(false));
        animator.SetFloat("speed", 0f);

        gameObject.GetComponent<AudioSource>().Stop();
    }

    private void Move()
    {
        objectsIdle.ForEach(obj => obj.SetActive(false));
        objectsMove.ForEach(obj => obj.SetActive(true));
        animator.SetFloat("speed", 1f);

        AudioManager.Play3DSound(gameObject.GetComponent<AudioSource>(), soundShipMove, true, 25f, 0f);
    }

    private void Update()
    {
        switch (shipState)
        {
            case ShipState.Arrive:
                // A waypoint counts as reached within 0.3 units. Reaching the last arrive waypoint
                // switches the ship to anchoring.
                if (Vector3.Distance(trans.position, arriveWaypoints[waypointIndex].position) > 0.3f)
                {
                    Move(arriveWaypoints[waypointIndex].position);
                }
                else
                {
                    if (waypointIndex + 1 < arriveWaypoints.Count)
                    {
                        waypointIndex++;
                    }
                    else
                    {
                        Anchor();
                    }
                }
                break;
            case ShipState.Leave:
                if (Vector3.Distance(trans.position, leaveWaypoints[waypointIndex].position) > 0.3f)
                {
                    Move(leaveWaypoints[waypointIndex].position);
                }
                else
                {
                    if (waypointIndex + 1 < leaveWaypoints.Count)
                    {
                        waypointIndex++;
                    }
                    else
                    {
                        shipState = ShipState.Nothing;
                        AtHome();
                    }
                }
                break;
            case ShipState.Idle:
                // While idle, the ship snaps back to the last arrive waypoint with a fixed heading
                // if it has drifted more than 0.3 units away.
                if (Vector3.Distance(trans.position, arriveWaypoints[arriveWaypoints.Count - 1].position) > 0.3f)
                {
                    trans.position = arriveWaypoints[arriveWaypoints.Count - 1].position;
                    trans.eulerAngles = new Vector3(0, 86.5f, 0);
                }

                foreach (GameObject obj in objectsIdle)
                {
                    if (obj.transform.localScale.x < 1f)
                    {
                        obj.transform.localScale += Vector3.one * Time.deltaTime * 0.1f;
                    }
                }
                break;
        }
    }

    private void Move(Vector3 pos)
    {
        Quaternion rot = Quaternion.LookRotation(pos - trans.position);
        if (Quaternion.Angle(trans.rotation, rot) > 0.1f)
        {
            // The ship turns only part of the way each frame and always moves 0.7 units per second
            // along its own forward axis. As a result, it curves toward the target instead of
            // moving straight at it.
            trans.rotation = Quaternion.Slerp(trans.rotation, rot, Time.deltaTime * 0.5f);
        }
        trans.Translate(Vector3.forward * Time.deltaTime * 0.7f);
    }
}
