// Stand-in for TalkingDataPlugin (TalkingData analytics SDK): writes what it is given to the log.
using UnityEngine;

public static class TalkingDataPlugin
{
    public static void TrackEvent(string actionId)
    {
        Debug.Log("TalkingData TrackEvent: " + actionId);
    }

    public static void TrackPageBegin(string pageName)
    {
        Debug.Log("TalkingData TrackPageBegin: " + pageName);
    }

    public static void TrackPageEnd(string pageName)
    {
        Debug.Log("TalkingData TrackPageEnd: " + pageName);
    }
}
