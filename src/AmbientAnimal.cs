/*
 * Moves a decorative creature: each FixedUpdate counts Timer down, calls the SetNewAction hook
 * when it reaches zero, turns toward TargetPosition and moves forward at Speed, and LateUpdate
 * then puts it back on y = 0. The base hook is empty and Speed is only set by subclasses, so a
 * plain AmbientAnimal stays where it is. SetFinishedDisplay adds a floating display whose button
 * calls Action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmbientAnimal : MonoBehaviour
{
    /// <summary>
    /// Slerp factor per second: with a 0.02 s fixed step and a value of 5, each step turns 10% of
    /// the remaining angle.
    /// </summary>
    [SerializeField]
    private float turnSpeed;

    [SerializeField]
    protected List<AudioClip> ClickSounds;

    public virtual void Action()
    {
        if (AudioManager.GetSoundVolume() > 0f && ClickSounds != null && ClickSounds.Count > 0 && GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().PlayOneShot(ClickSounds[UnityEngine.Random.Range(0, ClickSounds.Count)]);
        }
    }

    public virtual void SetFinishedDisplay(bool setActive)
    {
        if (setActive)
        {
            if (FinishedDisplay == null)
            {
                FinishedDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay2(transform, 0);
                FinishedDisplay.ChangeButtonEvent(new EventDelegate(Action));

                FinishedDisplay.SetMoveAction(new Vector3(0f, 1.25f, 0f), 1f, false);
            }
        }
        else if (FinishedDisplay != null)
        {
            ObjectInfoDisplayManager.DestroyDisplay(FinishedDisplay);
        }
    }

    protected virtual void Awake()
    {
        Animator = GetComponent<Animator>();
        // The starting target is the spawn point snapped to whole units, so (3.4, 0, -1.6) becomes
        // (3, 0, -2); a Timer of 0 makes the first FixedUpdate call SetNewAction.
        TargetPosition = new Vector3(Mathf.Round(transform.position.x), 0f, Mathf.Round(transform.position.z));
        Timer = 0f;
    }

    protected virtual void FixedUpdate()
    {
        Timer -= Time.fixedDeltaTime;

        if (Timer <= 0f)
        {
            SetNewAction();
        }

        // The target's height is replaced by the current height, so turns stay horizontal whatever
        // height a subclass picked.
        TargetPosition = new Vector3(TargetPosition.x, transform.position.y, TargetPosition.z);
        if (Vector3.Distance(transform.position, TargetPosition) > 0.1f)
        {
            var num = Quaternion.LookRotation(TargetPosition - transform.position);
            if (Quaternion.Angle(transform.rotation, num) > 0.1f)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, num, Time.fixedDeltaTime * turnSpeed);
            }
        }

        transform.Translate(Vector3.forward * Speed * Time.fixedDeltaTime);
        if (Animator != null)
        {
            Animator.SetFloat("MoveSpeed", Speed);
        }
    }

    protected virtual void LateUpdate()
    {
        transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
    }

    protected virtual void SetNewAction()
    {
    }

    protected static Vector3 RoundVector(Vector3 eulers)
    {
        // Keeps only the larger of x and z, rounded, so (30.6, 90, -10) gives (31, 0, 0); when
        // they are equal, z is kept.
        return Mathf.Abs(eulers.x) > Mathf.Abs(eulers.z) ? new Vector3(Mathf.Round(eulers.x), 0f, 0f) : new Vector3(0f, 0f, Mathf.Round(eulers.z));
    }

    protected Animator Animator
    {
        get;
        set;
    }

    protected float Speed
    {
        get;
        set;
    }

    protected float Timer
    {
        get;
        set;
    }

    protected Vector3 TargetPosition
    {
        get;
        set;
    }

    protected UIObjectInfoDisplay FinishedDisplay
    {
        get;
        set;
    }
}
