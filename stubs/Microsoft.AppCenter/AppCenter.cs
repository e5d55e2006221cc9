// Stands in for Microsoft.AppCenter, .Crashes and .Analytics: what the app hands to AppCenter is
// written to the error output (the log) instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) =>
            Console.Error.WriteLine("[appcenter] start " + string.Join(", ", services.Select(s => s.Name)));

        public static void SetUserId(string userId) => Console.Error.WriteLine("[appcenter] user " + userId);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Only named as a service in AppCenter.Start.
    /// </summary>
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
    }

    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments) =>
            Console.Error.WriteLine("[appcenter] error " + exception);
    }

}
