using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VersementViaMobileMoneyView : ContentView
	{
		/// <summary>
		/// Code-behind is empty; the layout comes from the compiled XAML.
		/// </summary>
		public VersementViaMobileMoneyView()
		{
			// Builds the XAML-defined children; named elements are null before this call.
			InitializeComponent();
		}
	}
}
