// Stands in for the Xam.Plugins.Messaging package on this headless machine: a call is printed, not dialled.
using System;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new ConsoleMessaging();

        class ConsoleMessaging : IMessaging, IPhoneCallTask
        {
            public IPhoneCallTask PhoneDialer => this;
            public bool CanMakePhoneCall => true;
            public void MakePhoneCall(string number, string name = null) => Console.Out.WriteLine("CALL " + number);
        }
    }
}
