/*
 * Each element is one unlock slot in the level-up menu. Initialize fills it from a LevelupInfo and
 * shows its "new" label. OnClick hands itself to GUILevelupMenu and swaps to the name label at
 * 1.5× scale, and Reset restores the "new" label and normal scale.
 */
using I2.Loc;
using UnityEngine;

public class GUILevelupMenuElement : MonoBehaviour
{
		[SerializeField]
		private UISprite	spriteIcon;
		[SerializeField]
		private UILabel		labelNew;
		[SerializeField]
		private UILabel		labelName;
		[SerializeField]
		private UITweener	tween;

		public void Initialize(LevelupManager.LevelupInfo levelupInfo)
		{
			// The name is set now but stays hidden until the element is clicked.
			labelName.text = TranslationManager.GetTranslation(levelupInfo.Name);
            gameObject.SetActive(true);
            labelName.gameObject.SetActive(false);
            labelNew.gameObject.SetActive(true);

            // Type picks the icon prefix: 0 gives "Icon_", 1 gives "Icon_b_" and 2 gives
            // "Icon_a_". Any other type leaves whatever sprite name the slot already had.
            switch (levelupInfo.Type)
            {
                case 0:
                    spriteIcon.spriteName = "Icon_" + levelupInfo.ID;
                    break;
                case 1:
                    spriteIcon.spriteName = "Icon_b_" + levelupInfo.ID;
                    break;
                case 2:
                    spriteIcon.spriteName = "Icon_a_" + levelupInfo.ID;
                    break;
            }

            tween.ResetToBeginning();
            tween.PlayForward();
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnClick()
		{
			// This call resets every element, including this one, so the enlargement must come
			// after it or it would be undone.
			GameManager.GetGUIElement<GUILevelupMenu>().ShowLevelupInfoClickBlocker(this);
			labelName.gameObject.SetActive(true);
			labelNew.gameObject.SetActive(false);
			transform.localScale = Vector3.one*1.5f;
		}
		
		public void Reset()
		{
			labelName.gameObject.SetActive(false);
			labelNew.gameObject.SetActive(true);
			transform.localScale = Vector3.one;
		}
}
