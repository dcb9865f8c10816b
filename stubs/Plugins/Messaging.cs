// Stand-in for Plugin.Messaging: a phone dialer that can always call, records each number and
// prints it.
using System;
using System.Collections.Generic;
using Plugin.Messaging.Abstractions;

namespace Plugin.Messaging.Abstractions
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }
}

namespace Plugin.Messaging
{
    public class PhoneDialer : IPhoneCallTask
    {
        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// Always true here, whereas the plugin reports whether the device can place calls.
        /// </summary>
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null)
        {
            Calls.Add(number);
            Console.WriteLine("[call] " + number);
        }
    }

    public class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }
}
