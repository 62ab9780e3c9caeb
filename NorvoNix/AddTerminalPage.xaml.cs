/*
 * Code-behind for a page that loads its XAML, binds it to a new AddTerminalViewModel, and toggles
 * whether the Password entry masks its text.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTerminalPage : ContentPage
    {

        public AddTerminalPage()
        {
            InitializeComponent();
            BindingContext = new AddTerminalViewModel();
        }

        private void ShowPassword(object sender, EventArgs e)
        {
            // Each call flips the masking state and swaps the PasswordShow image to match the new
            // state.
            if (Password.IsPassword)
            {
                Password.IsPassword = false;
                PasswordShow.Source = "baseline_visibility_white_24.png";
            }
            else
            {
                Password.IsPassword = true;
                PasswordShow.Source = "baseline_visibility_off_white_24.png";
            }
        }
    }
}
