/*
 * Help screen bound to a new HelpViewModel, whose back handler replaces the application's root
 * page with a new OtherPage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {

        [System.Obsolete]
        public HelpPage()
        {
            InitializeComponent();
            BindingContext = new HelpViewModel();
        }

        private void BackToOtherPageHelp(object sender, EventArgs e)
        {
            // Assigning MainPage replaces the root page outright, so there is no navigation stack
            // to return to.
            Application.Current.MainPage = new OtherPage();
        }
    }
}
