using NorvoNix.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage1 : ContentPage
    {
        /// <summary>
        /// Display strings copied from the values of DonneesStatiques.TypePieceIdentite, in that
        /// dictionary's enumeration order; its keys are not kept.
        /// </summary>
        private List<string> ListePieces= new List<string>();
        private Picker IdentityType;
        public RegisterPage1()
        {
            // The view model is set before InitializeComponent, so bindings built while the XAML
            // loads already have it as their source.
            this.BindingContext = new Register01ViewModel();
            InitializeComponent();
            foreach (string item in DonneesStatiques.TypePieceIdentite.Values)
            {
                ListePieces.Add(item);
            }
            // The picker lists these strings by position.
            IdentityType.ItemsSource = ListePieces;

        }
    }
}
