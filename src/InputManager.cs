/*
 * Turns raw mouse or touch input into static gesture events (press, click, hold, move, release,
 * zoom, rotate, wheel) that other code subscribes to. Update runs each frame and takes one path:
 * mouse when touch is unsupported or on WebGL, otherwise one-finger or two-finger touch.
 * touchState is a small state machine that separates a tap, a drag and a right-button or pinch
 * zoom. startPos, the distance and angle fields and fullRotations carry values from one frame to
 * the next. While BlockInput is set no event fires, and it can be cleared after a delay.
 */
using System.Collections;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public delegate void ClickAction(Vector3 pos);

    public delegate void ZoomAction(float factor, bool smoothZoom = false);

    public delegate void MouseWheelAction(float wheelValue);

    // The distance required to move so its a move
    private const float moveDistance = 20.0f;

    private enum TouchState
    {
        Move,
        Zoom,
        None
    }

    public static event ClickAction Click;

    public static event ClickAction Move;

    public static event ClickAction Release;

    public static event ClickAction Press;

    public static event MouseWheelAction MouseWheel;

    public static event ClickAction Hold;

    public static event ZoomAction Zoom;

    public static event ZoomAction Rotate;

    /// <summary>
    /// Updated on every unblocked frame with the mouse position, the single touch, or the second
    /// finger when two are down.
    /// </summary>
    public static Vector3 LastPosition { get; private set; }

    public static bool BlockInput { get; set; }


    /// <summary>
    /// Set in Awake, so it holds the last component to run Awake.
    /// </summary>
    public static InputManager Instance { get; set; }


    private Vector3? startPos;

    private TouchState touchState = TouchState.None;

    /// <summary>
    /// Finger spacing in pixels on the previous two-finger frame, used to turn a pinch into a
    /// per-frame zoom delta.
    /// </summary>
    private float distanceLastFrame;

    /// <summary>
    /// Finger-line angle on the previous frame, in GetAngle's 0 to 360 range.
    /// </summary>
    private float angleLastFrame;

    /// <summary>
    /// Counts how often the finger angle has wrapped across 0/360, so the rotation delta stays
    /// continuous; reset when the touch path sees zero or more than two touches.
    /// </summary>
    private int fullRotations;

    // Distance between a touch start and a teouch end, in case the distance > moveDistance the touch is considered a move
    private float? singleTouchDistance;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        // While blocked no event fires and no state changes, so a gesture in progress carries on
        // with its old state once input is unblocked.
        if (BlockInput)
        {
            return;
        }

        if (Input.touchSupported == false || Application.platform == RuntimePlatform.WebGLPlayer)
        {
            LastPosition = Input.mousePosition;

            // Left-button handling is skipped during a right-button zoom, so the two gestures
            // never mix.
            if (touchState != TouchState.Zoom && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
            {
                if (touchState == TouchState.None && Input.GetMouseButtonDown(0))
                {
                    startPos = Input.mousePosition;

                    if (Press != null)
                    {
                        Press(Input.mousePosition);
                    }
                }
                else if (touchState == TouchState.None && Input.GetMouseButtonUp(0))
                {
                    // A release that never crossed the move threshold counts as a click, and Click
                    // fires before Release.
                    if (Click != null)
                    {
                        Click(Input.mousePosition);
                    }

                    if (Release != null)
                    {
                        Release(Input.mousePosition);
                    }

                    startPos = null;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // A release after a drag sends no Click and puts the state back to None for
                    // the next press.
                    if (Release != null)
                    {
                        Release(Input.mousePosition);
                    }

                    touchState = TouchState.None;
                    startPos = null;
                }
                else if (touchState == TouchState.None && startPos != null && Vector3.Distance(startPos.Value, Input.mousePosition) > moveDistance ||
                        touchState == TouchState.Move)
                {
                    // A drag starts once the pointer is more than moveDistance (20 px) from the
                    // press point, then continues every frame while in Move. Release is sent once
                    // on entering Move, which ends the press before the first Move event.
                    if (touchState != TouchState.Move && Release != null)
                    {
                        Release(Input.mousePosition);
                    }

                    if (Move != null)
                    {
                        Move(Input.mousePosition);
                    }

                    touchState = TouchState.Move;
                }

                // Hold fires on every frame the left button is down, in addition to the branches
                // above.
                if (Input.GetMouseButton(0) && Hold != null)
                {
                    Hold(Input.mousePosition);
                }
            }
            else if (touchState != TouchState.Move)
            {
                // Right-button drags drive zoom and rotate, and are ignored while a left drag is
                // in Move.
                if (Input.GetMouseButton(1) || Input.GetMouseButtonUp(1))
                {
                    if (Input.GetMouseButtonDown(1))
                    {
                        touchState = TouchState.Zoom;
                        startPos = Input.mousePosition;
                    }
                    else if (Input.GetMouseButton(1) && startPos != null)
                    {
                        // startPos is reset below, so this is the change since the previous frame.
                        // Moving the mouse up 10 px gives moved.y = -10 and Zoom(-4); moving it
                        // right 10 px gives Rotate(2).
                        Vector3 moved = startPos.Value - Input.mousePosition;
                        if (Zoom != null)
                        {
                            Zoom(moved.y * 0.4f);
                        }

                        if (Rotate != null)
                        {
                            Rotate(moved.x * -0.2f);
                        }

                        startPos = Input.mousePosition;
                    }
                    else if (Input.GetMouseButtonUp(1))
                    {
                        if (Release != null)
                        {
                            Release(Input.mousePosition);
                        }

                        startPos = null;
                        touchState = TouchState.None;
                    }
                }
            }

            // The wheel value, scaled by 100, feeds both MouseWheel and a smooth Zoom.
            if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0.0f)
            {
                if (MouseWheel != null)
                {
                    MouseWheel(Input.GetAxis("Mouse ScrollWheel") * 100.0f);
                }

                if (Zoom != null)
                {
                    Zoom((Input.GetAxis("Mouse ScrollWheel") * 100.0f), true);
                }
            }
        }
        else if (Input.touchCount == 1)
        {
            // Adds up the finger's path length since the touch began, measured against the
            // previous frame's LastPosition. The first frame only sets it to 0, and it is cleared
            // to null when the touch ends.
            singleTouchDistance = singleTouchDistance.HasValue
                ? singleTouchDistance + Vector2.Distance(Input.GetTouch(0).position, LastPosition)
                : 0.0f;

            LastPosition = Input.GetTouch(0).position;

            // A touch counts as a drag only after more than moveDistance of total travel, so small
            // jitter still ends in a click.
            if (Input.GetTouch(0).phase == TouchPhase.Moved && singleTouchDistance > moveDistance)
            {
                if (touchState != TouchState.Move && Release != null)
                {
                    Release(LastPosition);
                }

                if (Move != null)
                {
                    Move(LastPosition);
                }

                touchState = TouchState.Move;
            }
            // touch end
            else if (Input.GetTouch(0).phase == TouchPhase.Ended && touchState == TouchState.None)
            {
                singleTouchDistance = null;

                if (Click != null)
                {
                    Click(LastPosition);
                }

                if (Release != null)
                {
                    Release(LastPosition);
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                singleTouchDistance = null;
                if (Release != null)
                {
                    Release(LastPosition);
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Stationary || (Input.GetTouch(0).phase == TouchPhase.Moved &&
            Input.GetTouch(0).deltaPosition.magnitude < moveDistance))
            {
                // Reached only while total travel is still within moveDistance: a stationary
                // finger, or one that moved less than moveDistance this frame, reports Hold.
                if (Hold != null)
                {
                    Hold(LastPosition);
                }
            }
            else
            {
                // Reached on the Began phase and on any phase not handled above, such as Canceled.
                if (Press != null)
                {
                    Press(LastPosition);
                }
            }
        }
        else if (Input.touchCount == 2)
        {
            // With two fingers down, the second finger's position is reported as the last
            // position.
            LastPosition = Input.GetTouch(1).position;

            // When a finger lands, the baseline spacing and angle are set, so the next Moved frame
            // yields a small delta and not a jump.
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                distanceLastFrame = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                angleLastFrame = GetAngle(Input.GetTouch(0).position, Input.GetTouch(1).position);
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                // When either finger lifts, Release is reported at the first finger's position.
                if (Release != null)
                {
                    Release(Input.GetTouch(0).position);
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                touchState = TouchState.Zoom;
                float distance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);

                if (Zoom != null)
                {
                    // Zoom gets the spacing change times 0.1: fingers spreading from 200 to 220 px
                    // give Zoom(2), and pinching gives a negative value.
                    Zoom((distance - distanceLastFrame) * 0.1f);
                }

                distanceLastFrame = distance;

                float angle = GetAngle(Input.GetTouch(0).position, Input.GetTouch(1).position);

                float angleWithRotations = angleLastFrame + fullRotations * 360.0f;

                // Unwraps the 0/360 seam. Going from 350 to 10 degrees with fullRotations at 0
                // counts the old angle as 350 and the new one as 370, so Rotate gets 20 and not
                // -340.
                if (angleLastFrame > 270 && angle < 90)
                {
                    fullRotations++;
                }
                else if (angleLastFrame < 90 && angle > 270)
                {
                    fullRotations--;
                }

                float angle2 = angle + fullRotations * 360.0f;

                float angleDiff = angle2 - angleWithRotations;

                if (Rotate != null)
                {
                    Rotate(angleDiff);
                }

                angleLastFrame = angle;
            }
        }
        else
        {
            // Zero touches, or three or more, end any gesture state.
            fullRotations = 0;
            touchState = TouchState.None;
        }
    }

    public void BlockClicksAndTouches(bool blockEverything)
    {
        BlockInput = blockEverything;
    }

    public void UnBlockClicksAndTouches(float delay)
    {
        StartCoroutine(UnBlockClicksAndTouchesCoroutine(delay));
    }

    private IEnumerator UnBlockClicksAndTouchesCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        BlockInput = false;
    }

    private float GetAngle(Vector2 pos1, Vector2 pos2)
    {
        Vector2 vector = pos1 - pos2;
        // Atan2 gives -180 to 180 degrees, and adding 180 maps the result to 0 to 360, the range
        // the wrap check in Update relies on.
        float atan = Mathf.Atan2(vector.y, vector.x) * 180.0f / Mathf.PI;

        return atan + 180.0f;
    }
}
