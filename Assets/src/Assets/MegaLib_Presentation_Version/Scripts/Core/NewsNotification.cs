/*
 * Shows the relevant news entries one at a time in a centred box, with older/newer navigation and
 * a "don't show" toggle remembered through Settings. SetNews keeps only relevant entries and
 * raises notificationRequest when the first entry's date differs from the date last saved as seen.
 * Awake clears that request, marks the box active and opens the entry at the static
 * currentNewsIndex, which persists between openings. Close saves the first entry's date when the
 * toggle is on and clears it otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewsNotification : InfoBox
{
    public static bool notificationRequest;
    public static bool isActive;
    public static int currentNewsIndex = 0;

    public static News[] news;
    private News actualNews;
    private bool dontShowAtStartUp;
    private bool areThereAnyNews;

    public override void Awake()
    {
        NewsNotification.notificationRequest = false;
        NewsNotification.isActive = true;

        this.xmlID = "core_news_notification";

        this.SetOptions(1, true, true, false, false, true, false, false, true, true);

        base.Awake();

        if (NewsNotification.news != null && NewsNotification.news.Length > 0)
        {
            // The toggle starts on when the first entry's date was already saved as seen.
            this.dontShowAtStartUp = Settings.newsNotification_lastNewsDateSeen == NewsNotification.news[0].date;
            this.actualNews = NewsNotification.news[NewsNotification.currentNewsIndex];
            this.areThereAnyNews = true;
        }
    }

    public static void SetNews(News[] news)
    {
        List<News> relevantNews = new List<News>();
        foreach (News currentNews in news)
        {
            if (currentNews.IsRelevant())
            {
                relevantNews.Add(currentNews);
            }
        }
        NewsNotification.news = relevantNews.ToArray();

        if (NewsNotification.news.Length > 0 && NewsNotification.news[0].date != Settings.newsNotification_lastNewsDateSeen)
        {
            NewsNotification.notificationRequest = true;
        }
    }

    public override void Update()
    {
        // Recentred every frame with 10% relative margins, so the box follows the current screen
        // size.
        this.SetCenteredRelativeBounds(0.1f, 0.1f);

        base.Update();
    }

    protected override void DrawAboveScrollableContent()
    {
        if (this.actualNews != null)
        {
            InfoBoxLayout.DrawHeadline(this.actualNews.date);
            InfoBoxLayout.DrawLine();
        }
    }

    protected override void DrawMainContent()
    {
        if (this.actualNews != null)
        {
            foreach (LanguageParagraph paragraph in this.actualNews.paragraphs)
            {
                InfoBoxLayout.DrawParagraph(paragraph, -1f);
            }
        }
    }

    protected override void DrawBelowScrollableContent()
    {
        this.dontShowAtStartUp = InfoBoxLayout.DrawOptionsToggle(this.languageTerm.GetParagraphText("dont_show"), this.dontShowAtStartUp);
    }

    public override void Close()
    {
        NewsNotification.isActive = false;
        // Clearing the saved date makes the first entry count as unseen again, so SetNews will
        // raise a request for it.
        if (this.dontShowAtStartUp && this.areThereAnyNews)
        {
            Settings.newsNotification_lastNewsDateSeen = NewsNotification.news[0].date;
            Settings.SaveSettings();
        }
        else
        {
            Settings.newsNotification_lastNewsDateSeen = string.Empty;
            Settings.SaveSettings();
        }

        base.Close();
    }

    protected override void DrawPanelContent()
    {
        if (this.actualNews != null)
        {
            // Older is offered up to the last index; otherwise an equal-width space keeps the
            // counter centred.
            if (NewsNotification.currentNewsIndex < NewsNotification.news.Length - 1)
            {
                if (InfoBoxLayout.DrawButton(SystemTerm._older, GUILayout.Width(this.panelRect.width * 0.25f)))
                {
                    this.actualNews = NewsNotification.news[++NewsNotification.currentNewsIndex];
                }
            }
            else
            {
                GUILayout.Space(this.panelRect.width * 0.25f);
            }

            GUILayout.FlexibleSpace();
            // The counter counts down from the length: with 3 entries, index 0 shows 3 / 3 and
            // index 2 shows 1 / 3.
            InfoBoxLayout.DrawHeadline((NewsNotification.news.Length - NewsNotification.currentNewsIndex).ToString() + " / " + NewsNotification.news.Length.ToString());
            GUILayout.FlexibleSpace();

            // At index 0 the newer button is replaced by a highlighted close button.
            if (NewsNotification.currentNewsIndex > 0)
            {
                if (InfoBoxLayout.DrawButton(SystemTerm._newer, GUILayout.Width(this.panelRect.width * 0.25f)))
                {
                    this.actualNews = NewsNotification.news[--NewsNotification.currentNewsIndex];
                }
            }
            else
            {
                if (InfoBoxLayout.DrawHighlightedButton(SystemTerm._close, GUILayout.Width(this.panelRect.width * 0.25f)))
                {
                    this.Close();
                }
            }
        }
    }
}
