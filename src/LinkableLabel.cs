using UnityEngine;

public class LinkableLabel : UILabel
{
    /// <summary>
    /// Called when a click event has been received (the object has both a collider and a UICamera).
    /// </summary>
    private void OnClick()
    {
        // Uses the last UICamera hit to find the link under the pointer. A null or empty result
        // means no link was clicked.
        var url = GetUrlAtPosition(UICamera.lastHit.point);

        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }
}
