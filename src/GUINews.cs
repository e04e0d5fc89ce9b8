/*
 * News popup that shows one entry at a time and queues any entries that arrive while it is already
 * open. Close acts as next: it shows and removes the first queued entry, and only closes the
 * window once the queue is empty. Each entry fills the headline and text and, if it has an image
 * path, loads the background image asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUINews : GUIBase
{
    [SerializeField]
    protected UILabel labelHead;
    [SerializeField]
    protected UILabel labelText;
    [SerializeField]
    protected UITexture textureBackground;

    [SerializeField]
    protected UIScrollView scrollView;

    /// <summary>
    /// Entries waiting to be shown, in arrival order; index 0 is shown next.
    /// </summary>
    protected List<NewsManager.NewsEntry> RemainingNewsEntries = new List<NewsManager.NewsEntry>();

    public void Initialize(NewsManager.NewsEntry newsEntry)
    {
        // activeSelf is false while the window is closed, so the first entry opens it directly and
        // later ones are queued.
        if (!base.gameObject.activeSelf) {
            GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
            GameManager.HideHUDs(false, true, true);
            Open();
            BuildWindow(newsEntry);
            return;
        } else {
            RemainingNewsEntries.Add(newsEntry);
        }
    }

    public override void Close()
    {
        if (RemainingNewsEntries.Count <= 0) {
            GameManager.CloseOpenWindow();
            base.Close();
            return;
        } else {
            // The first queued entry is put on screen before it leaves the queue.
            BuildWindow(RemainingNewsEntries[0]);
            RemainingNewsEntries.RemoveAt(0);
        }
    }

    protected void BuildWindow(NewsManager.NewsEntry newsEntry)
    {
        labelHead.text = newsEntry.Headline;
        labelText.text = newsEntry.Text;
        labelText.ResizeCollider();

        // The background is hidden until the new image has loaded, so the previous entry's image
        // is not shown while the new one loads.
        textureBackground.gameObject.SetActive(false);
        if (!string.IsNullOrEmpty(newsEntry.ImagePath)) {
            // On a dev server images come from the game base URL, otherwise from the CDN URL, and
            // the image path is appended to either.
            string url = (
                NetworkManager.IsDevServer
                ? NetworkManager.BaseGameURL
                : NetworkManager.CDN_URL
            ) + newsEntry.ImagePath;

            StartCoroutine(SetTextureCoroutine(url));
        }

        // Resets the scroll view to its start position for the new content.
        scrollView.ResetPosition();
    }

    protected IEnumerator SetTextureCoroutine(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        // The texture is applied only if the download had no error, produced a texture and the
        // window is still active in the hierarchy; otherwise the background stays hidden.
        if (string.IsNullOrEmpty(www.error) && texture != null && gameObject.activeInHierarchy)
        {
            textureBackground.gameObject.SetActive(true);
            textureBackground.mainTexture = texture;
        }
    }
}
