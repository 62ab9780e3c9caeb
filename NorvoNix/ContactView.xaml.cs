/*
 * A Xamarin.Forms view whose content is defined entirely in its compiled XAML, with no added
 * behavior.
 */
using System.Net.Http;

using System.Net.Sockets;
using Rg.Plugins.Popup.Services;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.Extensions;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {

       


        public ContactView()
        {
            

            // Builds the child elements declared in the XAML; without this call the view renders
            // empty.
            InitializeComponent();
        }


    }
}
