/*
 * Holds the NGUI widgets of a popup prefab, whose text, depth and button callbacks PopupManager
 * sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Popup : MonoBehaviour {
    public UISprite BackgroundSprite;
    public UILabel Label;
    public List<ButtonScripts> Buttons;

    [Serializable]
    public class ButtonScripts {
        public UIButton ButtonScript;
        public UILabel LabelScript;
        public UISprite SpriteScript;
    }
}
