// Stand-in for Microsoft App Center (not served here): start, custom properties and events are accepted and dropped; nothing is sent or checked.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
        public static void SetCustomProperties(CustomProperties customProperties) { }
    }

    public class CustomProperties
    {
        public CustomProperties Set(string key, string value) => this;
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
