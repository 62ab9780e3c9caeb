using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterPage1 : ContentPage
	{
        
        /// <summary>
        /// Code-behind for the XAML page that holds the IdentityType picker.
        /// </summary>
        public RegisterPage1 ()
		{
			// Must run first; IdentityType is null until XAML loads.
			InitializeComponent ();
        }

        

       
    }
}
