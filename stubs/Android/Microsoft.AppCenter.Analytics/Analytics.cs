// Stand-in for Microsoft.AppCenter.Analytics.Analytics: TrackEvent prints the event and its
// properties on standard error, one line per event, from any thread; nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Event tracking.
    /// </summary>
    public static class Analytics
    {
        private static readonly object consoleLock = new object();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            string text = "AppCenter event: " + name;
            if (properties != null && properties.Count > 0)
            {
                text += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            }

            WriteLine(text);
        }

        internal static void WriteLine(string text)
        {
            lock (consoleLock)
            {
                Console.Error.WriteLine(text);
            }
        }
    }
}
