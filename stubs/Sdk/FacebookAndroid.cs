// Stand-in for Prime31's Facebook plugin, which the game uses only for analytics events: every
// logged event is recorded with its parameters for this start of the game and printed, so that a
// run can read them.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;

namespace Prime31
{
    public enum FacebookSessionLoginBehavior
    {
        SSO_ONLY
    }

    public static class FacebookAndroid
    {
        public class LoggedEvent
        {
            public string Name;
            public double? ValueToSum;
            public Dictionary<string, object> Parameters;
        }

        private static readonly List<LoggedEvent> events = new List<LoggedEvent>();
        private static int eventsStart = -1;

        /// <summary>The events logged since this start of the game, oldest first.</summary>
        public static IReadOnlyList<LoggedEvent> Events
        {
            get { return Current(); }
        }

        private static List<LoggedEvent> Current()
        {
            if (eventsStart != EngineHost.Starts)
            {
                events.Clear();
                eventsStart = EngineHost.Starts;
            }
            return events;
        }

        public static void init(bool flag)
        {
        }

        public static void setSessionLoginBehavior(FacebookSessionLoginBehavior loginBehavior)
        {
        }

        public static void logEvent(string eventName, Dictionary<string, object> parameters)
        {
            Record(new LoggedEvent { Name = eventName, Parameters = parameters });
        }

        public static void logEvent(string eventName, double valueToSum, Dictionary<string, object> parameters)
        {
            Record(new LoggedEvent { Name = eventName, ValueToSum = valueToSum, Parameters = parameters });
        }

        private static void Record(LoggedEvent e)
        {
            Current().Add(e);
            string parameters = e.Parameters == null ? "" : " " + string.Join(", ", e.Parameters.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[analytics] " + e.Name + (e.ValueToSum.HasValue ? " +" + e.ValueToSum.Value : "") + parameters);
        }
    }
}
