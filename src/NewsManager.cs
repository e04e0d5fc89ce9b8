/*
 * Decides whether a news item should be shown now and hands it to the matching news window.
 * Entries are cached in memory by ID. The time each entry was last shown is kept in PlayerPrefs,
 * so the display rule holds across restarts. CheckNewsForID uses a cached entry or asks the server
 * for it, and InitializeNews caches one entry and evaluates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewsManager
{
    public class NewsEntry
    {
        public int ID;

        public DateTime StartTime;

        public DateTime EndTime;

        public string Headline;

        public string Text;

        public string ImagePath;

        public bool Daily;

        public int Interval;

        public string Type;

        public DateTime? TimestampLastSeen
        {
            get
            {
                // The key is per news ID. The value is written with DateTime.ToString and read
                // with TryParse, both in the current culture, and an unreadable value counts as
                // never seen.
                string dateString = PlayerPrefs.GetString("NewsTimestamp_" + this.ID, string.Empty);

                DateTime dateTime;
                if (!string.IsNullOrEmpty(dateString) && DateTime.TryParse(dateString, out dateTime))
                {
                    return dateTime;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    PlayerPrefs.SetString("NewsTimestamp_" + this.ID, value.Value.ToString());
                }
                else if (PlayerPrefs.HasKey("NewsTimestamp_" + this.ID))
                {
                    PlayerPrefs.DeleteKey("NewsTimestamp_" + this.ID);
                }
            }
        }
    }

    private static List<NewsEntry> newsEntries = new List<NewsEntry>();

    public static void CheckNewsForID(int newsID)
    {
        if (!newsEntries.Exists(obj => obj.ID == newsID))
        {
            NetworkRequests.GetNews(newsID);
        }
        else
        {
            NewsEntry newsEntry = newsEntries.Find(obj => obj.ID == newsID);
            InitializeNews(newsEntry);
        }
    }

    public static void InitializeNews(NewsEntry newsEntry)
    {
        // Entries with a duplicate ID are not added, but the passed entry is still evaluated even
        // if a different instance is already cached.
        if (!newsEntries.Exists(obj => obj.ID == newsEntry.ID))
        {
            newsEntries.Add(newsEntry);
        }

        // start initial time check
        bool beginNews = false;
        DateTime dateTime = DateTime.Now;
        // Uses local time with both bounds inclusive. Outside the window the stored timestamp is
        // cleared, so the item shows at once when a later window opens.
        if (dateTime >= newsEntry.StartTime && dateTime <= newsEntry.EndTime)
        {
            // start date between or equal start and end
            DateTime? savedDate = newsEntry.TimestampLastSeen;
            if (savedDate == null)
            {
                beginNews = true;
            }
            else if (newsEntry.Daily)
            {
                // Daily items reappear on the first check of a later calendar day.
                beginNews |= savedDate.Value.Date < dateTime.Date;
            }
            else
            {
                // Otherwise Interval is in seconds: an item seen at 10:00 with Interval 3600 shows
                // again from 11:00.
                DateTime intervalTime = savedDate.Value.AddSeconds(newsEntry.Interval);
                if (intervalTime <= dateTime)
                {
                    beginNews = true;
                }
            }
        }
        else
        {
            // remove time 
            newsEntry.TimestampLastSeen = null;
        }

        // check initial time
        if (beginNews && !Circus.Tutorials.TutorialManager.TutorialActive)
        {
            // set next timestamp
            newsEntry.TimestampLastSeen = dateTime;

            // During a tutorial nothing is shown and the timestamp is left unchanged, so the item
            // is checked again later. A Type other than standard or patch is marked as seen but
            // opens no window.
            if (string.Equals(newsEntry.Type, "standard"))
            {
                GameManager.GetGUIElement<GUINews>().Initialize(newsEntry);
            }

            if (string.Equals(newsEntry.Type, "patch"))
            {
                GameManager.GetGUIElement<GUINewsPatch>().Initialize(newsEntry);
            }
        }
    }
}
