/*
 * Builds the XAML-defined view and binds it to a view model made from the supplied account.
 */
using NorvoNix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAccountViewStape2 : ContentView
    {
        public AddAccountViewStape2(Account account)
        {
            InitializeComponent();

            // Each view instance gets its own view model wrapping the passed account.
            BindingContext = new AddAccountViewModelStape2(account);
        }
    }
}
