/*
 * One task slot in the task list, filled by repeated Initialize calls. It shows a character icon
 * and either a progress bar or a cooldown countdown. A finished badge appears through a tween, and
 * a wobble tween replays while the task stays finished. The _finished flag persists between calls,
 * so the finish animation and sound fire only when a task first reaches its goal.
 */
using UnityEngine;

public class GUITaskElement : MonoBehaviour
{
    [SerializeField]
    UISprite spriteIcon;
    [SerializeField]
    UISimpleBar progressBar;
    [SerializeField]
    UILabel labelDesc;
    [SerializeField]
    UIButton button;

    [SerializeField]
    ParticleSystem particle;

    [SerializeField]
    [UnityEngine.Serialization.FormerlySerializedAs("_badge")]
    GameObject _badgeNew;
    [SerializeField]
    GameObject _badgeFinished;
    [SerializeField]
    UITweener _finishedTween;
    [SerializeField]
    UITweener _wobbleTween;

    /// <summary>
    /// Carries over between Initialize calls to spot the unfinished-to-finished transition.
    /// </summary>
    bool _finished = false;
    float _timer = 0;

    public TaskManager.Task Data { get; private set; }

    void Awake()
    {
        gameObject.SetActive(false);
        _finished = false;
    }

    public void ShowBadge(bool show)
    {
        _badgeNew.SetActive(show);
    }

    public void Initialize(TaskManager.Task task)
    {
        _wobbleTween.ResetToBeginning();
        gameObject.SetActive(true);
        Data = task;

        // A positive StartTime means the task is on cooldown, so a countdown replaces the progress
        // bar.
        if (Data.StartTime <= 0)
        {
            progressBar.enabled = true;
            progressBar.MaxValue = task.GoalAmount;
            // The bar value is capped at the goal; 12 of 10 shows as 10 / 10.
            progressBar.CurrentValue = task.CurrentAmount > task.GoalAmount ? task.GoalAmount : task.CurrentAmount;

            if (!_finished)
            {
                _finished = task.CurrentAmount >= task.GoalAmount;

                if (_finished)
                {
                    _finishedTween.PlayForward();
                    // The finished tween's callbacks are cleared, and the badge and sound come
                    // from a delayed OnTweenFinished call. Before the game is initialized, the
                    // badge appears immediately with no sound.
                    _finishedTween.onFinished.Clear();

                    if (GameManager.GameInitialized)
                    {
                        Invoke("OnTweenFinished", _finishedTween.duration);
                    }
                    else
                    {
                        _badgeFinished.SetActive(true);
                    }
                }
            }
            else if (task.CurrentAmount < task.GoalAmount)
            {
                // Dropping back below the goal clears the flag so the finish animation can play
                // again.
                _finished = false;
                _badgeFinished.SetActive(false);
            }
        }
        else
        {
            progressBar.MaxValue = 0;
            progressBar.CurrentValue = 0;
            progressBar.enabled = false;

            _badgeFinished.SetActive(false);
            labelDesc.text = TimeAddon.ConvertSecondsToTimeString((int)Data.StartTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
        }

        // Variation is offset by one: character 3 with variation 0 uses "Character_small_3_1".
        spriteIcon.spriteName = "Character_small_" + task.CharacterID + "_" + (task.Variation + 1);
    }

    public void OnTweenFinished()
    {
        _badgeFinished.SetActive(true);
        AudioManager.PlaySound(TaskManager.TaskReadySound);
    }

    public void OnClickOpen()
    {
        // Outside cooldown a click opens the task request; during cooldown it opens the
        // skip-cooldown request.
        if (Data.StartTime <= 0)
        {
            TaskManager.InitializeMenuRequest(Data);
        }
        else
        {
            TaskManager.InitializeSkipCooldownMenuRequest(Data);
        }
    }

    /// <summary>
    /// A selected slot is disabled, shows its particle and is scaled to 1.2.
    /// </summary>
    public void ChangeState(bool select)
    {
        button.isEnabled = !select;
        particle.gameObject.SetActive(select);
        if (select)
        {
            transform.localScale = Vector3.one * 1.2f;
        }
        else
        {
            transform.localScale = Vector3.one;
        }
    }

    void Update()
    {
        if (Data != null)
        {
            if (Data.StartTime > 0)
            {
                // Keeps the countdown text current every frame while on cooldown; Initialize
                // writes it only once.
                labelDesc.text = TimeAddon.ConvertSecondsToTimeString((int)Data.StartTime, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
            }
        }

    }

    void FixedUpdate()
    {
        // && binds tighter than ||, so this returns when the task is not finished, or when data
        // exists and is on cooldown.
        if (_finished != true || Data != null && Data.StartTime > 0)
            return;
        // Wobble replays once more than 5 seconds of fixed time have built up while the slot is
        // finished and not on cooldown.
        if (_timer > 5)
        {
            _wobbleTween.ResetToBeginning();
            _wobbleTween.PlayForward();
            _timer = 0;
        }

        _timer += Time.fixedDeltaTime;
    }
}
