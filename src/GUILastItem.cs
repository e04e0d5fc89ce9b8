/*
 * A popup with an item icon, a button that jumps to a field building, and a premium button. The
 * overload used decides what the premium button does: the base overload disables it, the recipe
 * overload sends a production request, and the callback overload calls a CharacterActionDel. The
 * two longer overloads run the base one first, then re-enable the premium button and replace its
 * label.
 */
using UnityEngine;

public class GUILastItem : GUIBase
{
	public delegate void CharacterActionDel(Characters.CharacterAction action, int buildingUid, bool withPremium = false);

	[SerializeField]
	private UISprite spriteIcon;
	[SerializeField]
	private UILabel labelHead;
	[SerializeField]
	private UIButton buttonToField;
	[SerializeField]
	private UIButton buttonPremium;
	[SerializeField]
	private UILabel LblPremiumBtn;
	[SerializeField]
	private string transKeyField;
	[SerializeField]
	private string transKeyCharacter;
	private Building fieldToJumpTo;
	private ProductionManager.Recipe recipe;
	private GUILastItem.CharacterActionDel _onSubmit;
	private Characters.CharacterAction _action;
	private int _buildingId;

	public void Initialize(ProductionManager.Item item, Building fieldToJumpTo)
	{
		base.Open();
		this.spriteIcon.spriteName = "Icon_" + item.ID;
		this.fieldToJumpTo = fieldToJumpTo;
		// The field button is only usable when a field building was passed.
		this.buttonToField.isEnabled = (this.fieldToJumpTo != null);
		// The base overload clears recipe but leaves any _onSubmit, _action and _buildingId from
		// an earlier call.
		this.buttonPremium.isEnabled = false;
		this.recipe = null;
		this.LblPremiumBtn.text = TranslationManager.GetTranslation("popup_lastSeed_btnPremium");
	}

	public void Initialize(ProductionManager.Item item, Building fieldToJumpTo, ProductionManager.Recipe recipe)
	{
		this.Initialize(item, fieldToJumpTo);
		this.recipe = recipe;
		this.buttonPremium.isEnabled = true;
		this.LblPremiumBtn.text = TranslationManager.GetTranslation(this.transKeyField);
	}

	public void Initialize(ProductionManager.Item item, Building fieldToJumpTo, GUILastItem.CharacterActionDel onSubmit, Characters.CharacterAction action, int buildingUid)
	{
		this.Initialize(item, fieldToJumpTo);
		// Clearing recipe makes OnClickPremium take the callback branch.
		recipe = null;
		_onSubmit = onSubmit;
		_action = action;
		_buildingId = buildingUid;
		buttonPremium.isEnabled = true;
		this.LblPremiumBtn.text = TranslationManager.GetTranslation("popup_lastSeed_Feed");
	}

	public void OnClickToField()
	{
		if (this.fieldToJumpTo != null)
		{
			base.Close();
			GameManager.CloseOpenWindow();
			this.fieldToJumpTo.ClickAction(false);
		}
	}

	public void OnClickPremium()
	{
		if (recipe != null)
		{
			// Any batch in progress is sent before the produce request.
			if (NetworkRequests.RequestBatchInProgress)
			{
				NetworkRequests.SendBatchedRequests();
			}
			// The request targets GameManager.SelectedBuilding, not fieldToJumpTo. Other building
			// types send nothing, but the popup still closes.
			if (GameManager.SelectedBuilding is BuildingProduction)
			{
				NetworkRequests.ProduceItem(GameManager.SelectedBuilding.Data.ID.Value, recipe.ID, false);
			}
			else if (GameManager.SelectedBuilding is BuildingBooth)
			{
				NetworkRequests.ProduceBoothItem(GameManager.SelectedBuilding.Data.ID.Value, recipe.ID, false);
			}
			base.Close();
		}
		else if (_onSubmit != null)
		{
			// The delegate's withPremium parameter is left at its default of false.
			_onSubmit(_action, _buildingId);
			Close();
		}
	}
}
