/*
 * Offers to finish a timed task at once for coins. Each Initialize overload opens the window and
 * sets one kind of target: a production (with an optional finish-all button), a tree decoration,
 * an EventDelegate, or a plain delegate. These targets live in shared fields that each overload
 * overwrites. OnClickFinish closes the window and checks the cost against the player's coins. It
 * then handles the first target that is set, in this order: decoration, then production, then
 * EventDelegate, then plain delegate.
 */
using UnityEngine;

public class GUIFinishImmediately : GUIBase
{
    /// <summary>
    /// Parameterless callback used by the last Initialize overload.
    /// </summary>
    public delegate void OnSubmitDelegate();

    public ProductionManager.Production Production;

    [SerializeField]
    private UILabel labelHeader;
    [SerializeField]
    private UISprite spriteProductIcon;
    [SerializeField]
    private UILabel labelDiamondAmount;
    [SerializeField]
    private UILabel labelDiamondFinishAll;

    [SerializeField]
    private GameObject finishAllButton;

    [SerializeField] private GameObject _btnSubmit;
    [SerializeField] private UISprite _backgroundSprite;

    /// <summary>
    /// The cost checked against the player's coins in OnClickFinish and passed on to the finishing
    /// request.
    /// </summary>
    private int _coinCosts;
    /// <summary>
    /// Set only by the production overload; the other overloads leave it unchanged.
    /// </summary>
    private int _coinCostAll;
    private DecorationManager.TreeDecoration _treeDecoration;
    private EventDelegate _onSubmit;
    private OnSubmitDelegate _onSubmitDel;

    /// <summary>
    /// With finishAllCosts 0 or less the finish-all button is hidden, and with 25 it is shown. A
    /// null production clears the icon and leaves OnClickFinish to fall through to the callbacks.
    /// </summary>
    public void Initialize(int diamondCost, int finishAllCosts, ProductionManager.Production production = null)
    {
        this.Open();
        _coinCosts = diamondCost;
        _coinCostAll = finishAllCosts;
        this.Production = production;
        this._treeDecoration = null;
        this.spriteProductIcon.spriteName = production != null ? "Icon_" + production.ItemID : string.Empty;
        this.labelDiamondAmount.text = diamondCost.ToString();
        this.labelDiamondFinishAll.text = finishAllCosts.ToString();

        if (finishAllCosts > 0)
        {
            this.finishAllButton.SetActive(true);
            return;
        }

        this.finishAllButton.SetActive(false);
    }

    /// <summary>
    /// Sets a tree decoration as the target; OnClickFinish checks this field before Production.
    /// </summary>
    public void Initialize(int coinCosts, DecorationManager.TreeDecoration treeDecoration)
    {
        this.Open();
        _coinCosts = coinCosts;
        this._treeDecoration = treeDecoration;
        this.Production = null;
        this.spriteProductIcon.spriteName = treeDecoration != null ? "Icon_" + treeDecoration.ItemID : string.Empty;
        this.labelDiamondAmount.text = coinCosts.ToString();
        this._backgroundSprite.spriteName = "Duenger";
        this.finishAllButton.SetActive(false);
    }

    /// <summary>
    /// A null or empty bgSpriteName falls back to the "Duenger" background.
    /// </summary>
    public void Initialize(int costs, string iconSpriteName, EventDelegate eventDelegate, string bgSpriteName = null)
    {
        this.Open();
        _coinCosts = costs;
        this._treeDecoration = null;
        this.Production = null;
        this.spriteProductIcon.spriteName = iconSpriteName;
        this.labelDiamondAmount.text = _coinCosts.ToString();
        this.finishAllButton.SetActive(false);
        this._onSubmit = eventDelegate;

        if (!string.IsNullOrEmpty(bgSpriteName))
        {
            _backgroundSprite.spriteName = bgSpriteName;
        }
        else
        {
            _backgroundSprite.spriteName = "Duenger";
        }
    }

    /// <summary>
    /// Unlike the EventDelegate overload, only a null bgSpriteName falls back here; an empty string
    /// is applied as given.
    /// </summary>
    public void Initialize(int costs, string iconSpriteName, OnSubmitDelegate submitDelegate, string bgSpriteName = null)
    {
        this.Open();
        _coinCosts = costs;
        this._treeDecoration = null;
        this.Production = null;
        this.spriteProductIcon.spriteName = iconSpriteName;
        this.labelDiamondAmount.text = _coinCosts.ToString();
        this.finishAllButton.SetActive(false);
        _onSubmitDel = submitDelegate;
        // OnClickFinish checks _onSubmit before _onSubmitDel, so it is cleared here to make the
        // new delegate the one that runs.
        this._onSubmit = null;

        if (bgSpriteName != null)
        {
            _backgroundSprite.spriteName = bgSpriteName;
        }
        else
        {
            _backgroundSprite.spriteName = "Duenger";
        }
    }

    public void OnClickFinish()
    {
        // Closes first, so both the shortage popup and the finish request happen with this window
        // closed.
        Close();

        // A cost equal to the coins is allowed; cost 10 with 10 coins goes on to finish.
        if (_coinCosts > GameManager.Player.Coins)
        {
            GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
            return;
        }

        if (this._treeDecoration != null)
        {
            DecorationManager.InstantFinishProductionRequest(_coinCosts, this._treeDecoration);
        }
        else
        {
            if (this.Production != null)
            {
                ProductionManager.InstantFinishProductionRequest(_coinCosts, this.Production);
            }
            else
            {
                if (_onSubmit != null)
                {
                    _onSubmit.Execute();
                    // Cleared after running, so a later click without a new Initialize does not
                    // repeat the action.
                    _onSubmit = null;
                }
                else if (_onSubmitDel != null)
                {
                    _onSubmitDel.Invoke();
                    _onSubmitDel = null;
                }
            }
        }
    }

    public void OnClickFinishAll()
    {
        // Uses the finish-all cost and whatever Production the last Initialize stored, which may
        // be null.
        ProductionManager.InstantFinishAllProductionsRequest(_coinCostAll, this.Production);
        Close();

    }

    public void OnClickClose()
    {
        Close();
        Characters.CircusCharacterManager.CheckForCameraMovementBackToCircus();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Closes when the application resumes (pauseStatus false), not when it pauses.
        if (pauseStatus == false)
        {
            this.Close();
        }
    }
}
