using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgencesPages : ContentPage
    {
        public AgencesPages()
        {
            // Builds the layout from markup; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
