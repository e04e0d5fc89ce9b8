/*
 * Opens a popup and puts the given text in its info label.
 */
using UnityEngine;

public class GUITutorialInfo : GUIBase
{
    [SerializeField]
    private UILabel labelInfo;

    public void Initialize(string infoText)
    {
        base.Open();
        labelInfo.text = infoText;
    }
}
