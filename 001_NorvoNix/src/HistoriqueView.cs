using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoriqueView : Xamarin.Forms.ContentView
    {
    }
}
