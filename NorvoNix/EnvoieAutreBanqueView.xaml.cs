using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#nullable disable

namespace NorvoNix
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvoieAutreBanqueView : ContentView
    {
        public EnvoieAutreBanqueView()
        {
            // Builds the centred empty-state image and label, and MainContent stays null until
            // this runs.
            InitializeComponent();
        }
    }
}
