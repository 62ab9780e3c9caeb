/*
 * Offers two async commands that take a phone number: one opens a WhatsApp chat through a URI, the
 * other places a call through the messaging plugin's dialer. The constructor binds each command to
 * its private handler. A failed WhatsApp launch is shown in alerts, while a failed call is
 * swallowed.
 */
using System;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Plugin.Messaging;
using System.Threading.Tasks;

namespace NorvoNix
{
    public class HelpViewModel
    {
        [Obsolete]
        public HelpViewModel()
        {
            SendMessageCommand = new AsyncCommand<string>((numero) => {
                return SendMessage(numero);
            });
            MakeCallCommand = new AsyncCommand<string>((numero) => {
                return MakeCall(numero);
            });

        }

        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand<string> SendMessageCommand { get; }
        public Xamarin.CommunityToolkit.ObjectModel.IAsyncCommand<string> MakeCallCommand { get; }
        [Obsolete]

        private async Task SendMessage(string numero)
        {
            try
            {
                // The number is concatenated as is, without encoding, into the query string.
                Device.OpenUri(new Uri("whatsapp://send?phone=" + numero));
            }
            catch (Exception ex)
            {
                // Any exception here is reported as WhatsApp missing, and then its raw message
                // follows in a second alert.
                await App.Current.MainPage.DisplayAlert("Not Installed", "Whatsapp Not Installed", "ok");
                await App.Current.MainPage.DisplayAlert("", ex.Message, "ok");
            }

        }
        private async Task MakeCall(string numero)
        {
            try
            {

                await Task.Delay(10);
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                // If the device cannot place calls, nothing happens and no message is shown.
                if (phoneDialer.CanMakePhoneCall)
                    phoneDialer.MakePhoneCall(numero);
            }
            catch (Exception)
            {

               
            }
        }
    }
}
