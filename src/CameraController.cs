/*
 * Drives one scene camera through a static singleton: Awake stores the component in Instance, and
 * the static members all act on that object. While active, the camera subscribes to InputManager's
 * move, zoom, rotate and release events to pan, orbit and zoom it, and a quick release starts a
 * fade-out that carries the motion on. Scripted moves, orbiting and target following run as
 * coroutines whose handles sit in shared fields, so a new request can stop the one already
 * running. Scripted moves switch input off until they finish, then fire OnTrackingEnd once.
 * Movement is kept inside MoveArea after every pan, orbit and fade-out step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CameraController : MonoBehaviour
{
    public static CameraController Instance;
    public static UnityEvent OnTrackingEnd;

    private IEnumerator actualMoveCoroutine;
    private IEnumerator actualRotationCoroutine;
    private IEnumerator actualFollowCoroutine;
    private Coroutine zoomCoRoutine;

    /// <summary>
    /// Falls back to Camera.main whenever the serialized or Awake-assigned camera is null, and
    /// caches the result in the same field.
    /// </summary>
    public static Camera TheCamera
    {
        get
        {
            if (Instance._camera == null)
            {
                Instance._camera = Camera.main;
            }
            return Instance._camera;
        }
    }

    public static Transform CameraTransform
    {
        get;
        private set;
    }

    public static bool IsInAction
    {
        get
        {
            return Instance.isInAction;
        }
    }

    public static float MaxHeight
    {
        get
        {
            return Instance.ZoomMax;
        }
    }

    public static bool IsFollowing
    {
        get
        {
            return Instance._isFollowing;
        }
    }

    /// <summary>
    /// The vertical span the camera may zoom through, for example 25 - 5 = 20 when ZoomMax is 25
    /// and ZoomMin is 5.
    /// </summary>
    public static float ZoomDistance
    {
        get
        {
            return Instance.ZoomMax - Instance.ZoomMin;
        }
    }

    public static void StopMovement()
    {
        Instance.StopAllCoroutines();

        if (Instance.actualMoveCoroutine != null)
        {
            Instance.StopCoroutine(Instance.actualMoveCoroutine);
        }
        if (Instance.actualRotationCoroutine != null)
        {
            Instance.StopCoroutine(Instance.actualRotationCoroutine);
        }
        if (Instance.actualFollowCoroutine != null)
        {
            Instance.StartCoroutine(Instance.actualFollowCoroutine);
        }
    }

    /// <summary>
    /// Glides to a fixed overview pose at world (-4, MaxHeight, -4) facing a 45 degree yaw, after
    /// stopping any running motion and follow.
    /// </summary>
    public static void MoveToTotal(float time = 1.75f)
    {
        StopMovement();
        StopFollowing();
        MoveToPoint(new Vector3(-4, MaxHeight, -4), Quaternion.Euler(0, 45, 0), time);
    }

    public void MoveSelfToTotal()
    {
        MoveToTotal();
    }

    /// <summary>
    /// The deltaTime argument becomes the zoom factor directly, so it is clamped to ±10 and eased
    /// like any smooth zoom; ZoomOut only flips its sign.
    /// </summary>
    public void ZoomIn(float deltaTime)
    {
        Zoom(deltaTime, true);
    }

    public void ZoomOut(float deltaTime)
    {
        Zoom(deltaTime * -1, true);
    }

    /// <summary>
    /// Each handler is removed before it is added, so calling SetActive(true) repeatedly never
    /// subscribes a handler twice. Nothing changes when the requested state already matches
    /// isActive.
    /// </summary>
    public static void SetActive(bool state)
    {
        if (state && !Instance.isActive)
        {
            InputManager.Move -= Instance.Move;
            InputManager.Move += Instance.Move;
            InputManager.Zoom -= Instance.Zoom;
            InputManager.Zoom += Instance.Zoom;
            InputManager.Rotate -= Instance.Rotate;
            InputManager.Rotate += Instance.Rotate;
            InputManager.Release -= Instance.Release;
            InputManager.Release += Instance.Release;
        }
        else if (!state && Instance.isActive)
        {
            // A zero position makes Release skip the fling fade-outs and only clear lastPosition
            // and isInAction, so switching input off leaves no drag half-finished.
            Instance.Release(new Vector3());
            InputManager.Move -= Instance.Move;
            InputManager.Zoom -= Instance.Zoom;
            InputManager.Rotate -= Instance.Rotate;
            InputManager.Release -= Instance.Release;
        }

        Instance.isActive = state;
    }

    /// <summary>
    /// A null position or rotation leaves that part of the pose unchanged. A time of zero or less
    /// snaps at once with no coroutine and no OnTrackingEnd call; otherwise any earlier move and
    /// orbit coroutines are stopped so only one animation writes the transform.
    /// </summary>
    public static void MoveToPoint(Vector3? position, Quaternion? rotation, float timeInSeconds = 1f, bool easeInOut = true)
    {
        StopFollowing();
        if (timeInSeconds > 0)
        {
            if (Instance.actualMoveCoroutine != null)
            {
                Instance.StopCoroutine(Instance.actualMoveCoroutine);
            }
            if (Instance.actualRotationCoroutine != null)
            {
                Instance.StopCoroutine(Instance.actualRotationCoroutine);
            }

            Instance.actualMoveCoroutine = Instance.MoveToPositionCoroutine(position, rotation, timeInSeconds, easeInOut);
            Instance.StartCoroutine(Instance.actualMoveCoroutine);
        }
        else
        {
            if (position.HasValue)
            {
                Instance.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                Instance.transform.rotation = rotation.Value;
            }
        }
    }

    /// <summary>
    /// Shifts the camera so the ground point it looks at lands on position, where position.x maps
    /// to world x and position.y to world z, and the camera ends at the given height. Returns the
    /// destination, or Vector3.zero when no mask is set or the ray misses.
    /// </summary>
    public static Vector3 CenterOnPoint(Vector2 position, float time, float height, Quaternion? newRotation = null)
    {
        //move to clicked position
        if (!string.IsNullOrEmpty(Instance.RaycastMask))
        {
            RaycastHit raycastHit;
            int layerMask = 1 << LayerMask.NameToLayer(Instance.RaycastMask);
            // The ray starts at the camera's x and z but at the target height, so the hit is where
            // the view would meet the ground after the height change.
            if (Physics.Raycast(new Vector3(Instance.transform.position.x, height, Instance.transform.position.z), TheCamera.transform.forward, out raycastHit, float.PositiveInfinity, layerMask))
            {
                // Example: camera at (0,10,0), height 10, hit at (0,0,10), target (3,5) gives
                // movement (3,0,-5) and destination (3,10,-5), from which the view meets the
                // ground at (3,0,5).
                Vector3 movement = new Vector3(position.x - raycastHit.point.x, height - Instance.transform.position.y, position.y - raycastHit.point.z);
                MoveToPoint(new Vector3?(Instance.transform.position + movement), newRotation, time);
                return Instance.transform.position + movement;
            }
        }
        return Vector3.zero;
    }

    public static void CenterOnPoint(Vector2 position, float time = 1f)
    {
        StopFollowing();
        CenterOnPoint(position, time, Instance.transform.position.y);
    }

    public static void StorePosition()
    {
        Instance.storedPosition = Instance.transform.position;
        Instance.storedRotation = Instance.transform.rotation;
    }

    /// <summary>
    /// Does nothing until StorePosition has run at least once, because the stored position is null
    /// until then.
    /// </summary>
    public static void MoveToStoredPosition(float time = 1f)
    {
        StopFollowing();
        if (Instance.storedPosition.HasValue)
        {
            MoveToPoint(Instance.storedPosition.Value, Instance.storedRotation, time);
        }
    }

    /// <summary>
    /// Starts an orbit that never ends by itself; it runs until its coroutine is stopped, for
    /// example by StopMovement, MoveToPoint or FollowTarget.
    /// </summary>
    public static void RotateAround(float speed, Vector3 position)
    {
        StopFollowing();
        Instance.actualRotationCoroutine = Instance.RotateAroundCoroutine(speed, position);
        Instance.StartCoroutine(Instance.actualRotationCoroutine);
    }

    /// <summary>
    /// Returns false with a default hit when RaycastMask is empty, so callers must check the result
    /// before reading the hit.
    /// </summary>
    public static bool RayCastToGround(out RaycastHit raycastHit)
    {
        raycastHit = new RaycastHit();

        if (!string.IsNullOrEmpty(Instance.RaycastMask))
        {
            int layerMask = 1 << LayerMask.NameToLayer(Instance.RaycastMask);
            if (
                Physics.Raycast(TheCamera.transform.position, TheCamera.transform.forward, out raycastHit, float.PositiveInfinity, layerMask))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Instance is set here, so every static member relies on Awake having run first.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        _camera = GetComponent<Camera>();
        CameraTransform = transform;
        OnTrackingEnd = new UnityEvent();
    }

    private void Start()
    {
        UICamera.onPress -= OnPress;
        UICamera.onPress += OnPress;
        UICamera.onDrag -= OnDrag;
        UICamera.onDrag += OnDrag;
        InputManager.Release -= InputManagerOnRelease;
        InputManager.Release += InputManagerOnRelease;
    }

    private void InputManagerOnRelease(Vector3 pos)
    {
        _lastClickedObject = null;
    }

    /// <summary>
    /// Remembers the object under the current touch while dragging, which IsOverUIElement and Move
    /// then read.
    /// </summary>
    private void OnDrag(GameObject go, Vector2 delta)
    {
        _isInNextFrame = 0;
        if (UICamera.currentTouch != null) _lastClickedObject = UICamera.currentTouch.current;
    }

    /// <summary>
    /// Only presses count; a release goes through InputManager.Release, where InputManagerOnRelease
    /// clears the remembered object.
    /// </summary>
    private void OnPress(GameObject go, bool isDown)
    {
        if (!isDown)
            return;

        _lastClickedObject = go;
        _isInNextFrame = 0;
    }

    private void OnDestroy()
    {
        SetActive(false);
    }

    public static GameObject UIElementUnderTouchOfMouse
    {
        get
        {
            return Instance._lastClickedObject;
        }
    }
    private int _isInNextFrame;
    /// <summary>
    /// True when the last pressed or dragged object exists and is not UICamera.fallThrough, the
    /// object UICamera reports when nothing on the UI was hit.
    /// </summary>
    public static bool IsOverUIElement()
    {
        GameObject lastClickedObject = UIElementUnderTouchOfMouse;
        if (lastClickedObject == null)
            return false;
        return lastClickedObject != UICamera.fallThrough;
    }

    /// <summary>
    /// Pans by the screen-space change since the previous event. The first event after a release
    /// only records lastPosition, because there is nothing to compare it with yet.
    /// </summary>
    private void Move(Vector3 pos)
    {
        StopFollowing();
        if (!isActive)
            return;

        // Dragging on an object that carries UIObjectInfoDisplay still pans, even though it counts
        // as being over the UI.
        bool isOnMovingObject = UIElementUnderTouchOfMouse != null && UIElementUnderTouchOfMouse.GetComponent<UIObjectInfoDisplay>() != null;
        if (lastPosition.HasValue)
        {
            if (!IsOverUIElement() || isOnMovingObject) // can not move when over UI
            {
                isInAction = true;
                // Translate works in local space, so screen x moves the camera sideways and screen
                // y moves it along its own forward axis, scaled by the height-dependent
                // GetMoveSpeed.
                transform.Translate((lastPosition.Value.x - pos.x) * GetMoveSpeed(), 0, (lastPosition.Value.y - pos.y) * GetMoveSpeed());

                // Only steps longer than 1 screen unit update the fling data, so tiny jitter at
                // the end of a drag does not replace the last real swipe.
                if (Vector3.Distance(lastPosition.Value, pos) > 1f)
                {
                    lastMovementDirection = new Vector3(lastPosition.Value.x - pos.x, 0, lastPosition.Value.y - pos.y);
                    lastMovementSpeed = Vector3.Distance(lastPosition.Value, pos);
                    lastMovementTime = Time.time;
                }

                CheckForMoveArea();
            }
        }

        lastPosition = pos;
    }

    /// <summary>
    /// With a mask, orbits around the ground point at the view centre and records the step for the
    /// rotation fade-out. Without one, the camera turns in place about its vertical axis and
    /// nothing is recorded, so no fade-out follows.
    /// </summary>
    private void Rotate(float factor, bool unused)
    {
        StopFollowing();
        if (!isActive)
            return;

        if (!string.IsNullOrEmpty(RaycastMask))
        {
            RaycastHit raycastHit;
            int layerMask = 1 << LayerMask.NameToLayer(RaycastMask);
            if (Physics.Raycast(TheCamera.transform.position, TheCamera.transform.forward, out raycastHit, float.PositiveInfinity, layerMask))
            {
                isInAction = true;
                transform.RotateAround(raycastHit.point, new Vector3(0, 1, 0), factor * RotationSensitivity);
                lastRotationPoint = raycastHit.point;
                lastRotationAxis = new Vector3(0, 1, 0);
                lastRotationAngle = factor * RotationSensitivity;
                lastRotationTime = Time.time;
                CheckForMoveArea();
            }
        }
        else
        {
            isInAction = true;
            transform.RotateAround(transform.position, new Vector3(0, 1, 0), factor * RotationSensitivity);
        }
    }

    private void Zoom(float factor, bool smoothZoom = false)
    {
        StopFollowing();
        if (!isActive)
            return;

        // Clamps the factor to [-10, 10]. A positive factor moves along the camera's forward
        // vector, which is zoom-in for a camera pitched down.
        if (factor > 10)
        {
            factor = 10;
        }
        if (factor < -10)
        {
            factor = -10;
        }

        // Blocks zooming further out at or above ZoomMax and further in at or below ZoomMin. A
        // step that starts inside the range may still cross a limit.
        if (!(transform.position.y >= ZoomMax && factor < 0))
        {
            if (!(transform.position.y <= ZoomMin && factor > 0))
            {
                isInAction = true;
                if (smoothZoom)
                {
                    Vector3 fromPos;
                    Vector3 toPos;
                    // While a smooth zoom is still running, the new target builds on the previous
                    // target rather than on the current position, so fast repeated input adds up.
                    // The whole request is dropped if that target would leave the height range.
                    if (zoomCoRoutine != null)
                    {
                        fromPos = transform.position;
                        toPos = oldZoomToPosition + (TheCamera.transform.forward * factor * ZoomSensitivity);
                        if (toPos.y > ZoomMax || toPos.y < ZoomMin)
                        {
                            return;
                        }
                        StopCoroutine(zoomCoRoutine);
                    }
                    else
                    {
                        fromPos = transform.position;
                        toPos = transform.position + (TheCamera.transform.forward * factor * ZoomSensitivity);
                    }
                    oldZoomToPosition = toPos;
                    zoomCoRoutine = StartCoroutine(ZoomCoroutine(fromPos, toPos, 0.5f));
                }
                else
                {
                    transform.position += (TheCamera.transform.forward * factor * ZoomSensitivity);
                }
            }
        }
    }

    /// <summary>
    /// A zero position skips the fade-outs. A fling starts only if the last recorded pan or orbit
    /// happened within the past 0.2 seconds of game time.
    /// </summary>
    private void Release(Vector3 pos)
    {
        if (pos != new Vector3())
        {
            if (lastMovementDirection != Vector3.zero && lastMovementTime > (Time.time - 0.2f))
                StartCoroutine(CameraMovementFadeOut());
            if (lastRotationAngle != 0 && lastRotationTime > (Time.time - 0.2f))
                StartCoroutine(CameraRotationFadeOut());
        }
        lastPosition = null;
        isInAction = false;
    }

    /// <summary>
    /// Pans faster at greater heights. Example: ZoomMin 5, ZoomMax 25, height 15 and
    /// MoveSensitivity 2 give (10/25 + 1) * 2 = 2.8.
    /// </summary>
    private float GetMoveSpeed()
    {
        float speed = (transform.position.y - ZoomMin) / (ZoomMax) + 1;
        speed *= MoveSensitivity;
        return speed;
    }

    /// <summary>
    /// Keeps the ground point below the camera inside MoveArea by shifting the camera on x and z.
    /// The Rect's x range maps to world x and its y range to world z. A zero Rect turns the check
    /// off.
    /// </summary>
    private void CheckForMoveArea()
    {
        if (MoveArea == new Rect())
            return;

        RaycastHit hit;
        Vector3 origin;
        // A downward ray of up to 20 units finds the ground below the camera; when it misses, a
        // point 8 units below the camera is used. Only the x and z of this point are compared, so
        // its height does not matter.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 20f))
			origin = new Vector3(transform.position.x, transform.position.y - Vector3.Distance(hit.point, transform.position), transform.position.z);
        else
			origin = new Vector3(transform.position.x, transform.position.y - 8, transform.position.z);

		// Example: MoveArea.xMax is 50 and origin.x is 53, so the camera is moved by -3 on x.
		if (origin.x < MoveArea.xMin)
            transform.position += new Vector3(MoveArea.xMin - origin.x, 0, 0);
		else if (origin.x > MoveArea.xMax)
			transform.position += new Vector3(MoveArea.xMax - origin.x, 0, 0);

		if (origin.z < MoveArea.yMin)
			transform.position += new Vector3(0, 0, MoveArea.yMin - origin.z);
		else if (origin.z > MoveArea.yMax)
			transform.position += new Vector3(0, 0, MoveArea.yMax - origin.z);
	}

    /// <summary>
    /// Zeroing lastRotationAngle ends a running rotation fade-out on its next frame, because that
    /// loop only continues while the angle is nonzero.
    /// </summary>
    private IEnumerator ZoomCoroutine(Vector3 fromZoom, Vector3 toZoom, float duration)
    {
        lastRotationAngle = 0;
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            if (timer > duration)
            {
                timer = duration;
            }
            // Sine easing starts fast and slows down: at half the duration, sin(π/4) ≈ 0.71 of the
            // distance is already covered. The timer is capped so the last frame lands exactly on
            // the target.
            transform.position = Vector3.Lerp(fromZoom, toZoom, Mathf.Sin(timer / duration * Mathf.PI * 0.5f));
            ObjectInfoDisplayManager.UpdateAllDisplays();
            yield return new WaitForEndOfFrame();
        }

        zoomCoRoutine = null;
    }

    /// <summary>
    /// Spins on from the last orbit step, losing a fixed amount of angle each frame until it
    /// reaches zero. Pressing or holding either mouse button stops it at once.
    /// </summary>
    private IEnumerator CameraRotationFadeOut()
    {
        // The step is computed once from the first frame's deltaTime and capped at 0.075. Example:
        // an angle of 8 and a deltaTime of 0.02 give 0.32, which is capped to 0.075; the angle is
        // clamped to 5, so the spin lasts about 67 frames.
        float step = Mathf.Abs(lastRotationAngle * Time.deltaTime) * 2f;
        step = step > .075f ? .075f : step;
        lastRotationAngle = lastRotationAngle < -5 ? -5 : lastRotationAngle > 5 ? 5 : lastRotationAngle;
        while (lastRotationAngle != 0)
        {
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                lastRotationAngle = 0;
                break;
            }
            if (lastRotationAngle < 0)
            {
                lastRotationAngle += step;
                if (lastRotationAngle > 0)
                {
                    lastRotationAngle = 0;
                }
            }
            else
            {
                lastRotationAngle -= step;
                if (lastRotationAngle < 0)
                {
                    lastRotationAngle = 0;
                }
            }
            transform.RotateAround(lastRotationPoint, lastRotationAxis, lastRotationAngle);
            CheckForMoveArea();
            ObjectInfoDisplayManager.UpdateAllDisplays();
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    /// <summary>
    /// Keeps panning in the last swipe direction with a speed that shrinks linearly to zero.
    /// Pressing or holding either mouse button stops it and clears the stored fling data.
    /// </summary>
    private IEnumerator CameraMovementFadeOut()
    {
        float speed = lastMovementSpeed;
        // The divisor is speed/10 clamped to [0.5, 2], so fast swipes decay in more frames.
        // Example: speed 30 and deltaTime 0.02 give a divisor of 2 (3 capped) and a step of 0.6 /
        // 2 = 0.3, which is about 100 frames.
        float stepModificator = lastMovementSpeed / 10f;
        stepModificator = stepModificator > 0.5f ? stepModificator : 0.5f;
        stepModificator = stepModificator > 2 ? 2f : stepModificator;
        float step = ((speed * Time.deltaTime) / stepModificator);
        Vector3 direction = lastMovementDirection.normalized;
        while (speed > 0)
        {
            if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
            {
                speed = 0;
                lastMovementDirection = Vector3.zero;
                lastMovementSpeed = 0;
                break;
            }
            speed -= step;
            // The 0.001 factor turns screen-unit speed into a small local-space shift per frame;
            // the swipe's screen y is already stored in direction.z.
            transform.Translate(new Vector3(direction.x * speed * 0.001f, 0, direction.z * speed * 0.001f));
            CheckForMoveArea();
            ObjectInfoDisplayManager.UpdateAllDisplays();
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    #region Following

    /// <summary>
    /// Does nothing when no follow coroutine is stored. Otherwise it stops following, clears the
    /// handle and switches input back on through SetActive(true).
    /// </summary>
    public static void StopFollowing()
    {
        if (Instance.actualFollowCoroutine == null)
        {
            return;
        }

        Instance.StopCoroutine(Instance.actualFollowCoroutine);
        Instance.actualFollowCoroutine = null;
        SetActive(true);
        Instance._isFollowing = false;
    }

    /// <summary>
    /// OnTrackingEnd listeners are fired and then removed before the new follow starts, so each
    /// listener runs at most once. The follow coroutine handle is stored so StopFollowing can end
    /// it later.
    /// </summary>
    public static void FollowTarget(Transform target, float distance, float height, float speed = 5f, bool lerping = true)
    {
        if (OnTrackingEnd != null)
        {
            OnTrackingEnd.Invoke();
            OnTrackingEnd.RemoveAllListeners();
        }

        StopMovement();
        if (Instance.actualRotationCoroutine != null)
        {
            Instance.StopCoroutine(Instance.actualRotationCoroutine);
        }
        if (Instance.actualMoveCoroutine != null)
        {
            Instance.StopCoroutine(Instance.actualMoveCoroutine);
        }
        if (Instance.actualFollowCoroutine != null)
        {
            Instance.StopCoroutine(Instance.actualFollowCoroutine);
        }

        Instance.actualFollowCoroutine = Instance.FollowTargetCoroutine(target, distance, height, speed, lerping);
        Instance.StartCoroutine(Instance.actualFollowCoroutine);
        Instance._isFollowing = true;
    }

    /// <summary>
    /// Runs until the target is destroyed or nulled, checking it each frame, and waits for the end
    /// of each frame before moving the camera.
    /// </summary>
    private IEnumerator FollowTargetCoroutine(Transform target, float distance, float height, float speed = 5f, bool lerping = true)
    {
        while (target != null)
        {
            yield return new WaitForEndOfFrame();
            // The target point sits `distance` back along the camera's forward and `height` up
            // from the target. The camera keeps its current rotation.
            Vector3 dest = target.position - (CameraTransform.forward* distance) + new Vector3(0, height, 0);
            // The lerp fraction scales with the inverse of the destination's distance from the
            // world origin. Example: |dest| 20, speed 5 and deltaTime 0.02 give 2/20 * 5 * 0.02 =
            // 0.01, so the camera closes 1% of the gap each frame.
            transform.position = lerping ? Vector3.Lerp(transform.position, dest, (2 / dest.magnitude) * speed * Time.deltaTime) : dest;
            ObjectInfoDisplayManager.UpdateAllDisplays();
        }
    }

    #endregion

    #region PositionAndRotation

    private System.Nullable<Vector3> lastPosition;
    private float lastRotationAngle;
    private Vector3 lastRotationAxis;
    private Vector3 lastRotationPoint;
    private float lastRotationTime;

    /// <summary>
    /// Input is switched off for the whole animation and switched back on at the end, which also
    /// fires and clears OnTrackingEnd. Without easing, speeds are set so the motion covers its
    /// distance in the given time, for example 10 units over 2 seconds is 5 units per second.
    /// </summary>
    private IEnumerator MoveToPositionCoroutine(Vector3? position, Quaternion? rotation, float time, bool easeInOut)
    {
        SetActive(false);

        float timer = 0;
        float speed = Vector3.Distance(transform.position, position.HasValue ? position.Value : transform.position) / time;
        float rotationSpeed = Quaternion.Angle(transform.rotation, rotation.HasValue ? rotation.Value : transform.rotation) / time;

        AnimationCurve xAxeRotationCurve = new AnimationCurve();
        AnimationCurve yAxeRotationCurve = new AnimationCurve();
        AnimationCurve zAxeRotationCurve = new AnimationCurve();
        AnimationCurve wAxeRotationCurve = new AnimationCurve();
        if (rotation.HasValue)
        {
            // RotateTowards with the full angle between the two rotations yields the target
            // rotation; each quaternion component then gets its own ease-in-out curve from the
            // current value to the target value.
            xAxeRotationCurve = AnimationCurve.EaseInOut(0, transform.rotation.x, time, Quaternion.RotateTowards(transform.rotation, rotation.Value, Quaternion.Angle(transform.rotation, rotation.Value)).x);
            yAxeRotationCurve = AnimationCurve.EaseInOut(0, transform.rotation.y, time, Quaternion.RotateTowards(transform.rotation, rotation.Value, Quaternion.Angle(transform.rotation, rotation.Value)).y);
            zAxeRotationCurve = AnimationCurve.EaseInOut(0, transform.rotation.z, time, Quaternion.RotateTowards(transform.rotation, rotation.Value, Quaternion.Angle(transform.rotation, rotation.Value)).z);
            wAxeRotationCurve = AnimationCurve.EaseInOut(0, transform.rotation.w, time, Quaternion.RotateTowards(transform.rotation, rotation.Value, Quaternion.Angle(transform.rotation, rotation.Value)).w);
        }

        AnimationCurve xAxeMovementCurve = new AnimationCurve();
        AnimationCurve yAxeMovementCurve = new AnimationCurve();
        AnimationCurve zAxeMovementCurve = new AnimationCurve();
        if (position.HasValue)
        {
            xAxeMovementCurve = AnimationCurve.EaseInOut(0, transform.position.x, time, position.Value.x);
            yAxeMovementCurve = AnimationCurve.EaseInOut(0, transform.position.y, time, position.Value.y);
            zAxeMovementCurve = AnimationCurve.EaseInOut(0, transform.position.z, time, position.Value.z);
        }

        // The timer can overshoot time on the last frame, so the curves are also evaluated past
        // their final key.
        while (timer < time)
        {
            timer += Time.deltaTime;
            if (rotation.HasValue)
            {
                isInAction = true;
                if (easeInOut)
                {
                    transform.rotation = new Quaternion(xAxeRotationCurve.Evaluate(timer), yAxeRotationCurve.Evaluate(timer), zAxeRotationCurve.Evaluate(timer), wAxeRotationCurve.Evaluate(timer));
                }
                else
                {
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation.Value, rotationSpeed * Time.deltaTime);
                }
            }
            if (position.HasValue)
            {
                isInAction = true;
                if (easeInOut)
                {
                    transform.position = new Vector3(xAxeMovementCurve.Evaluate(timer), yAxeMovementCurve.Evaluate(timer), zAxeMovementCurve.Evaluate(timer));
                }
                else
                {
                    transform.position = Vector3.MoveTowards(transform.position, position.Value, speed * Time.deltaTime);
                }
            }
            ObjectInfoDisplayManager.UpdateAllDisplays();
            yield return new WaitForEndOfFrame();
        }
        if (OnTrackingEnd != null)
        {
            OnTrackingEnd.Invoke();
            OnTrackingEnd.RemoveAllListeners();
        }
        SetActive(true);
        isInAction = false;
    }

    /// <summary>
    /// Orbits at speed degrees per second around a vertical axis through position. While input is
    /// switched off it keeps running but does not rotate.
    /// </summary>
    private IEnumerator RotateAroundCoroutine(float speed, Vector3 position)
    {
        while (true)
        {
            if (isActive)
            {
                isInAction = true;
                transform.RotateAround(position, new Vector3(0, 1, 0), speed * Time.deltaTime);
            }
            yield return null;
        }
    }
    #endregion

    #region Fields

    /// <summary>
    /// True while the InputManager handlers are subscribed; SetActive is the only place that
    /// changes it.
    /// </summary>
    private bool isActive;
    private bool isInAction;

    private bool _isFollowing;

    private Vector3 lastMovementDirection;
    private float lastMovementSpeed;
    private float lastMovementTime;

    /// <summary>
    /// Ground-plane bounds for CheckForMoveArea: the x range maps to world x and the y range to
    /// world z.
    /// </summary>
    public Rect MoveArea;

    public float MoveSensitivity;

    //raycast mask to intersect with objects to move. Layer must be set on objects
    public string RaycastMask;

    public float RotationSensitivity;

    /// <summary>
    /// Both stay null until StorePosition runs, which MoveToStoredPosition uses to tell whether a
    /// pose was saved.
    /// </summary>
    private Vector3? storedPosition;
    private Quaternion? storedRotation;

    public string UIHitboxExceptionTag;

    public float ZoomMax;
    public float ZoomMin;

    public float ZoomSensitivity;

    /// <summary>
    /// The target of the last smooth zoom, so a zoom that arrives while one is still running can
    /// continue from it.
    /// </summary>
    private Vector3 oldZoomToPosition;
    #endregion

    [SerializeField]
    private Camera _camera;
    private GameObject _lastClickedObject;
}
