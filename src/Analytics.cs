/*
 * Sends game events as form posts to Google Analytics and logs the reply. The static Log helpers
 * build a label and value string and call PostAnalytics on the instance stored in Start, so they
 * must not run before that Start. PostAnalytics fills the client fields from HighScoreService and
 * the event fields from its arguments. ResponseCallback then waits on the request as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Analytics : MonoBehaviour
{

    public static Analytics instance;
    public static string url = "https://www.google-analytics.com/collect";
    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    public static void LogHoleComplete(int interval,int difficulty,int hole,int strokes)
    {
        // The label joins interval, difficulty and hole: 2, 1 and 3 give "2-1:3". The stroke count
        // becomes the value.
        instance.PostAnalytics("Game Action", "Hole Complete",interval+"-"+difficulty+":"+hole, strokes+"");
    }

    public static void LogCourseComplete(int interval, int difficulty, int strokes)
    {
        instance.PostAnalytics("Game Action", "Course Complete", interval + "-" + difficulty, strokes + "");
    }

    public static void LogAdComplete()
    {
        instance.PostAnalytics("Ad", "Ad Complete", null, null);
    }
    

    public void PostAnalytics(string eventCategory, string eventAction, string eventLabel, string eventValue)
    {
        if (eventCategory == null || eventAction == null)
        {
            Debug.Log("Analytics: Event Category and Event Action are required");
            return;
        }

        string v = "1";
        string tid = "UA-XXXXXXXX-X";
        string cid = HighScoreService.GetPlayerId();
        string t = "event";

        WWWForm form = new WWWForm();
        form.AddField("v", v);
        form.AddField("tid", tid);
        form.AddField("cid", cid);
        form.AddField("t", t);

        if (eventCategory != null) { form.AddField("ec", eventCategory); }
        if (eventAction != null) { form.AddField("ea", eventAction); }
        // Optional label and value fields are left out when null, as LogAdComplete relies on.
        if (eventLabel != null) { form.AddField("el", eventLabel); }
        if (eventValue != null) { form.AddField("ev", eventValue); }

        WWW www = new WWW(url, form);

        Debug.Log("Sending WWW " + www);

        StartCoroutine(ResponseCallback(www));
    }

    IEnumerator ResponseCallback(WWW www)
    {
        // Yielding the request suspends the coroutine until the post finishes or fails.
        yield return www;

        // check for errors
        if (www.error == null)
        {
            Debug.Log("WWW Ok!: " + www.text);
        }
        else
        {
            Debug.LogError("WWW Error: " + www.error);
        }
    }

}
