/*
 * Page whose compiled XAML layout is built, then bound to a fresh OtherPageViewModel.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherPage : ContentPage
    {
        [Obsolete]
        public OtherPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML-created controls exist to receive its
            // bindings.
            BindingContext = new OtherPageViewModel();
        }
    }
}
