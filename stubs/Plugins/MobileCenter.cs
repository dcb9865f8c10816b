// Stand-in for Microsoft.Azure.Mobile (+ Analytics, Crashes): records the services started;
// events tracked go nowhere.
using System;
using System.Collections.Generic;

namespace Microsoft.Azure.Mobile
{
    public static class MobileCenter
    {
        public static List<Type> StartedServices { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services) => StartedServices.AddRange(services);
    }
}

namespace Microsoft.Azure.Mobile.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// An empty body here, unlike the real TrackEvent, which sends the event to the service.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) { }
    }
}

namespace Microsoft.Azure.Mobile.Crashes
{
    public static class Crashes
    {
    }
}
