/*
 * Loads its XAML layout and then binds it to a new AchatCreditViewModel, so each instance has its
 * own state.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AchatCreditView : ContentView
    {
        public AchatCreditView()
        {
            InitializeComponent();
            BindingContext = new AchatCreditViewModel();
        }
    }
}
