/*
 * Builds the compiled XAML layout, then binds it to a new accounts view model.
 */
using NorvoNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAccountsView : ContentView
    {
        public MyAccountsView()
        {
            InitializeComponent();
            // Each view instance gets its own view model.
            BindingContext = new MyAccountsViewModel();
        }
    }
}
