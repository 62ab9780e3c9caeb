/*
 * A view with no logic of its own: it only loads its XAML layout and sets no binding context here.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoriqueMobileView : ContentView
    {
        public HistoriqueMobileView()
        {
            InitializeComponent();
        }
    }
}
