/*
 * Content view whose layout comes entirely from its paired XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersementViaVisaView : ContentView
    {
        public VersementViaVisaView()
        {
            // Builds the XAML-declared visual tree; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
