/*
 * Button component holding a URL and a flag for opening the shop on click.
 */
using UnityEngine;

public class GUIOpenJavascriptWindowButton : MonoBehaviour
{
    public string URL;
    [SerializeField]
    public bool OpenShopOnClick = false;

    private float clickTimer;

    public void Initialize(string urlToOpen = "")
    {
        // An empty or null argument keeps the URL already set on the component.
        if (!string.IsNullOrEmpty(urlToOpen))
        {
            this.URL = urlToOpen;
        }
    }

    private void Awake()
    {
        
    }

    private void OnPress(bool isPressed)
    {

    }
}
