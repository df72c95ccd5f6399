// Stand-in for GoogleAnalyticsV3, the Google Analytics plugin for Unity (an analytics service no
// registry serves). It prints each event instead of sending it.
using UnityEngine;

public class GoogleAnalyticsV3
{
    public static GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log("Analytics: " + category + " / " + action + " / " + label + " / " + value);
    }
}
