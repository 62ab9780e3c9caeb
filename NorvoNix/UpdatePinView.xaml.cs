/*
 * Code-behind for a PIN-change form with three entry fields, whose data binding goes to a fresh
 * UpdatePinViewModel. Three independent tap handlers each show or mask one field and swap that
 * field's eye icon to match.
 */
using System;
using NorvoNix.ViewModels;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatePinView : ContentView
    {
        public UpdatePinView()
        {
            InitializeComponent();
            // Each view instance creates its own view model, so values typed here are not shared
            // with other instances of this view.
            BindingContext = new UpdatePinViewModel();
        }

        /// <summary>
        /// The icon follows the new state: the crossed-out eye while masked, the open eye while the
        /// text is visible.
        /// </summary>
        private void ShowLassPin(object sender, EventArgs e)
        {
            // Flipping IsPassword changes only how the text is shown; the entered text is kept.
            if (!LassPin.IsPassword)
            {
                LassPin.IsPassword = true;
                LassPinShow.Source = "baseline_visibility_off_white_24.png";
            }
            else
            {
                LassPin.IsPassword = false;
                LassPinShow.Source = "baseline_visibility_white_24.png";
            }
        }

        /// <summary>
        /// This is the same toggle for NewPin and its icon.
        /// </summary>
        private void ShowNewPin(object sender, EventArgs e)
        {
            if (!NewPin.IsPassword)
            {
                NewPin.IsPassword = true;
                NewPinShow.Source = "baseline_visibility_off_white_24.png";
            }
            else
            {
                NewPin.IsPassword = false;
                NewPinShow.Source = "baseline_visibility_white_24.png";
            }
        }

        /// <summary>
        /// This is the same toggle for ConfirmPin and its icon.
        /// </summary>
        private void ShowConfirmPin(object sender, EventArgs e)
        {
            if (!ConfirmPin.IsPassword)
            {
                ConfirmPin.IsPassword = true;
                ConfirmPinShow.Source = "baseline_visibility_off_white_24.png";
            }
            else
            {
                ConfirmPin.IsPassword = false;
                ConfirmPinShow.Source = "baseline_visibility_white_24.png";
            }
        }
    }
}
