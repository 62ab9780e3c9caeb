/*
 * Builds the mobile money view from compiled XAML and binds it to its view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvoieMobileMoneyView : ContentView
    {
        public EnvoieMobileMoneyView()
        {
            InitializeComponent();
            // Each new view gets its own view model instance.
            BindingContext = new EnvoieMobileMoneyViewModel();
        }
    }
}
