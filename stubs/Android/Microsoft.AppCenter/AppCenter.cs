// Stand-in for Microsoft.AppCenter.AppCenter: Start prints which services were started on standard
// error; nothing is sent.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Starts the AppCenter services.
    /// </summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Microsoft.AppCenter.Analytics.Analytics.WriteLine("AppCenter started: " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}
