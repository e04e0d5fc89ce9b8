/*
 * Runs the level-up popup: ShowWindow closes other windows and the bottom bar and action bar,
 * hides HUDs, queues this menu on the main popup stack and fills the description with the player's
 * level. Open starts PlaceLevelUpElementsCoroutine, which plays the character tweens, reveals one
 * unlock element per LevelupManager.LevelupInfos entry with a pause between each, and then fills
 * the reward slots. Clicking an element enlarges it behind a click blocker, and clicking the
 * blocker shrinks it back. OnClickClose advances the popup stack and lets LevelupManager close its
 * window before this menu closes itself.
 */
using Circus;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUILevelupMenu : GUIBase
{
		[SerializeField]
		private UICenterOnChild		centerObject;
		[SerializeField]
		private UIScrollView		scrollView;
		[SerializeField]
		private List<GUILevelupMenuElement>	levelupElements = new List<GUILevelupMenuElement>();
		[SerializeField]
		private List<GUIItemCount>			itemRewardDisplays = new List<GUIItemCount>();
		[SerializeField]
		private ParticleSystem		particleButterflies;
		[SerializeField]
		private UILabel				labelDesc;
		[SerializeField]
		private UISprite			levelupInfoClickBlocker;
		[SerializeField]
		private TweenPosition       characterPositionTween;
		[SerializeField]
		private TweenScale          characterScaleTween;

		/// <summary>
		/// The element enlarged by the last ShowLevelupInfoClickBlocker call;
		/// OnClickLevelupInfoClickBlocker shrinks this one back.
		/// </summary>
		private GUILevelupMenuElement	actualLevelupInfoElement;

		private void Start()
		{
			centerObject.enabled = false;
		}

		public void ShowWindow()
		{
			GameManager.CloseOpenWindow();

			GameManager.GetGUIElement<GUIBottom>().Close();
			GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
			GameManager.HideHUDs(false, true, true);

			GameManager.GetPopupStack(GameManager.PopupStacks.Main).Add(this, true);

			// The blocker is only switched on by ShowLevelupInfoClickBlocker, so each new showing
			// starts with no element enlarged.
			levelupInfoClickBlocker.gameObject.SetActive(false);
			// The placeholder in the translated text is replaced with the current player level.
			labelDesc.text=TranslationManager.GetTranslation("popup_levelup_desc").Replace("%%VARIABLE%%",GameManager.Player.Level.ToString());
		}

        IEnumerator PlaceLevelUpElementsCoroutine()
        {
            // All slots are hidden first, so slots left over from an earlier showing with more
            // unlocks or rewards stay hidden.
            levelupElements.
                ForEach(obj => obj.Hide());

            itemRewardDisplays.
                ForEach(obj => obj.gameObject.SetActive(false));

            characterPositionTween.enabled = true;
            characterPositionTween.ResetToBeginning();
            characterPositionTween.PlayForward();
            characterScaleTween.enabled = true;
            characterScaleTween.ResetToBeginning();
            characterScaleTween.PlayForward();

            yield return new WaitForSeconds(0.2f);

            // Only as many elements as there are slots are shown; extra LevelupInfos are not
            // displayed. With 3 infos the waits add up to 0.2 + 3 × 0.2 + 0.2 = 1.0 s before any
            // reward appears.
            for (int i = 0; i < levelupElements.Count; i++)
            {
                if (i < LevelupManager.LevelupInfos.Count)
                {
                    yield return new WaitForSeconds(0.2f);

                    levelupElements[i].Initialize(LevelupManager.LevelupInfos[i]);
                    centerObject.CenterOn(levelupElements[i].transform);
                }
            }

            yield return new WaitForSeconds(0.2f);

            scrollView.ResetPosition();

            bool MoneyDisplayed = false;
            bool DiamondsDisplayed = false;

            // Item rewards take the first slots in order. The first free slot after them shows
            // money if LevelupMoney > 0, and the next shows diamonds if LevelupDiamonds > 0. With
            // 4 slots, 2 items, money 100 and diamonds 5, slots 0–1 show items, slot 2 shows money
            // and slot 3 shows diamonds. With only 3 slots the diamonds are not shown, and if
            // items fill every slot, neither currency is.
            for (int i = 0; i < itemRewardDisplays.Count; i++)
            {               
                if(i < LevelupManager.LevelupItems.Count)
                {
                    itemRewardDisplays[i].gameObject.SetActive(true);
                    TweenScale tween = itemRewardDisplays[i].GetComponent<TweenScale>();
                    tween.ResetToBeginning();
                    tween.PlayForward();
                    itemRewardDisplays[i].Initialize("Icon_" + LevelupManager.LevelupItems[i].ID, LevelupManager.LevelupItems[i].Amount, 1f, ProductionManager.GetItemName(LevelupManager.LevelupItems[i].ID));
                }
                else if(!MoneyDisplayed && LevelupManager.LevelupMoney > 0)
                {
                    itemRewardDisplays[i].gameObject.SetActive(true);
                    TweenScale tween = itemRewardDisplays[i].GetComponent<TweenScale>();
                    tween.ResetToBeginning();
                    tween.PlayForward();
                    itemRewardDisplays[i].Initialize("upcoin", LevelupManager.LevelupMoney, 1f, "money");
                    MoneyDisplayed = true;
                }
                else if(!DiamondsDisplayed && LevelupManager.LevelupDiamonds > 0)
                {
                    itemRewardDisplays[i].gameObject.SetActive(true);
                    TweenScale tween = itemRewardDisplays[i].GetComponent<TweenScale>();
                    tween.ResetToBeginning();
                    tween.PlayForward();
                    itemRewardDisplays[i].Initialize("Diamant", LevelupManager.LevelupDiamonds, 1f, "vip_tickets");
                    DiamondsDisplayed = true;
                }
            }
        }

		public void OnClickClose()
		{
			GameManager.GetPopupStack(GameManager.PopupStacks.Main).Next();
			GameManager.CloseOpenWindow();
            
			LevelupManager.CloseWindow();
            
			Close();
		}

		public override void Close()
		{
			// Base Close runs only while the object is active, so a second Close on a menu that is
			// already hidden does nothing.
			if(gameObject.activeSelf)
			{
				base.Close();
			}
		}

		public override void Open()
		{
			base.Open();

			// The coroutine is started on every Open, so the reveal animation replays each time
			// the window opens.
			StartCoroutine(PlaceLevelUpElementsCoroutine());
		}

		public void ShowLevelupInfoClickBlocker(GUILevelupMenuElement levelupInfoElement)
		{
			// Every element is reset first, so only the newly clicked element stays enlarged.
			levelupElements.ForEach(obj => obj.Reset());

			actualLevelupInfoElement = levelupInfoElement;
			levelupInfoClickBlocker.gameObject.SetActive(true);
			centerObject.CenterOn(levelupInfoElement.transform);
		}

		public void OnClickLevelupInfoClickBlocker()
		{
			levelupInfoClickBlocker.gameObject.SetActive(false);
			actualLevelupInfoElement.Reset();
		}
}
