// Stand-in for Prime31's Etcetera plugin, the device's local notifications: pending notifications
// are kept by request code for this start of the game (scheduling replaces, cancelling removes)
// and printed as they are scheduled.
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public int requestCode;
        public int color;
        public bool vibrate;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        private static readonly Dictionary<int, AndroidNotificationConfiguration> pending = new Dictionary<int, AndroidNotificationConfiguration>();
        private static int pendingStart = -1;

        /// <summary>The notifications waiting to be shown, by request code.</summary>
        public static IReadOnlyDictionary<int, AndroidNotificationConfiguration> Pending
        {
            get { return Current(); }
        }

        /// <summary>Each start of the game begins with none pending.</summary>
        private static Dictionary<int, AndroidNotificationConfiguration> Current()
        {
            if (pendingStart != EngineHost.Starts)
            {
                pending.Clear();
                pendingStart = EngineHost.Starts;
            }
            return pending;
        }

        public static void scheduleNotification(AndroidNotificationConfiguration config)
        {
            Current()[config.requestCode] = config;
            Debug.Log("[notifications] #" + config.requestCode + " in " + config.secondsFromNow + " s: " + config.title + " " + config.subtitle);
        }

        public static void cancelNotification(int requestCode)
        {
            Current().Remove(requestCode);
        }
    }
}
