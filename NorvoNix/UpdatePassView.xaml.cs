/*
 * Runs a password-change form: the constructor sets an UpdatePasswordViewModel as binding context,
 * and three event handlers each toggle masking on one password entry and swap that entry's eye
 * icon.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePassView : ContentView
    {
        public UpdatePassView()
        {
            // Set before InitializeComponent, so the XAML bindings resolve against this view model
            // when the controls are created.
            BindingContext = new UpdatePasswordViewModel();
            InitializeComponent();
        }

        void ShowLassPassword(object sender, EventArgs e)
        {
            // A visible entry becomes masked and gets the crossed-eye icon; a masked entry becomes
            // visible and gets the open-eye icon.
            if (LassPassword.IsPassword == false)
            {
                LassPassword.IsPassword = true;
                LassPasswordShow.Source = "baseline_visibility_off_white_24.png";
            }
            else
            {
                LassPassword.IsPassword = false;
                LassPasswordShow.Source = "baseline_visibility_white_24.png";
            }
             
        }

        void ShowNewPassword(object sender, EventArgs e)
        {
            // Same toggle as ShowLassPassword, applied to the NewPassword entry and its icon.
            if (NewPassword.IsPassword == false)
            {
                NewPassword.IsPassword = true;
                NewPasswordShow.Source = "baseline_visibility_off_white_24.png";
            }
            else
            {
                NewPassword.IsPassword = false;
                NewPasswordShow.Source = "baseline_visibility_white_24.png";
            }

        }

        void ShowConfirmPassword(object sender, EventArgs e)
        {
            // Same toggle again, for the ConfirmPassword entry.
            if (ConfirmPassword.IsPassword == false)
            {
                ConfirmPassword.IsPassword = true;
                ConfirmPasswordShow.Source = "baseline_visibility_off_white_24.png";
            }
            else
            {
                ConfirmPassword.IsPassword = false;
                ConfirmPasswordShow.Source = "baseline_visibility_white_24.png";
            }

        }
    }
}
