using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactView : ContentView
    {
        public ContactView()
        { 
            // Loads the compiled XAML, so any named elements stay null before this call.
            InitializeComponent();
        }
    }
}
