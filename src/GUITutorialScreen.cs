/*
 * Tutorial popup: Initialize opens it and fills the character sprite and three text labels from
 * the caller's strings. The continue button leaves closing to TutorialManager instead of closing
 * the window itself.
 */
using Circus.Tutorials;
using UnityEngine;

public class GUITutorialScreen : GUIBase
{
    [SerializeField]
    private UISprite spriteTutorialCharacter;

    [SerializeField]
    private UILabel labelTutorialHeaderTop;

    [SerializeField]
    private UILabel labelTutorialHeader;

    [SerializeField]
    private UILabel labelTutorialDescription;

    /// <summary>
    /// The top header text is the last parameter, although it sits above the main header.
    /// </summary>
    public void Initialize(string spriteTutorialCharacterName, string textTutorialHeader, string textTutorialDescription, string textTutorialHeaderTop)
    {
        this.Open();
        spriteTutorialCharacter.spriteName = spriteTutorialCharacterName;
        labelTutorialHeaderTop.text = textTutorialHeaderTop;
        labelTutorialHeader.text = textTutorialHeader;
        labelTutorialDescription.text = textTutorialDescription;
    }

    public void ClickContinue()
    {
        TutorialManager.ClosePopup();
    }
}
