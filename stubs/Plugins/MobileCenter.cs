// Stand-in for Microsoft.Azure.Mobile (+ Analytics, Crashes): records the services started and
// the events tracked.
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
        public static List<string> Events { get; } = new List<string>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null) => Events.Add(name);
    }
}

namespace Microsoft.Azure.Mobile.Crashes
{
    public static class Crashes
    {
    }
}
