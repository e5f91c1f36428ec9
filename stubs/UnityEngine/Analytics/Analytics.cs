// Stand-in for UnityEngine.Analytics.Analytics (Unity's analytics service): each event is printed on one line to
// standard output as its name and its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.Out.WriteLine(customEventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }

    public enum AnalyticsResult
    {
        Ok
    }
}
