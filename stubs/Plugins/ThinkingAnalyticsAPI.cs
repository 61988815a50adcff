// Stand-in for the ThinkingAnalytics SDK (analytics service): tracked events are written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ThinkingAnalytics
{
    public static class ThinkingAnalyticsAPI
    {
        public static void Track(string eventName, Dictionary<string, object> properties, string appId = "")
        {
            string props = properties == null ? "" : string.Join(",", properties.Select(p => p.Key + "=" + p.Value));
            Debug.Log("ThinkingAnalytics: " + eventName + " {" + props + "}");
        }
    }
}
