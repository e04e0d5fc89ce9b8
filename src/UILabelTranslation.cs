/*
 * Sets a label's text at Start to the translation of translationKey, using the UILabel on this
 * object when none is assigned.
 */
using UnityEngine;
public class UILabelTranslation : MonoBehaviour {
    [SerializeField]
    private string translationKey;
    [SerializeField]
    private UILabel label;

    void Start() {
        if (!label) {
            label = GetComponent<UILabel>();
        }
        if (label) {
            label.text = TranslationManager.GetTranslation(translationKey);
        }
    }
}
