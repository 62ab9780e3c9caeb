/*
 * Registration page that binds a Register02ViewModel built from the given account, user and
 * account types, then fills the account type picker with each type's Libelle.
 */
using NorvoNix.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RegisterPage2 : ContentPage
	{
        List<string> ListePieces = new List<string>();
        Picker AccountTypePicker;
        public RegisterPage2 (Account account, ApplicationUser applicationUser, ObservableCollection<AccountType> accountType)
		{
			// This creates AccountTypePicker, so it must run before ItemsSource is set.
			InitializeComponent ();

            BindingContext = new Register02ViewModel(account, applicationUser, accountType);

            // Entries keep the collection's order, so picker index i matches the i-th account
            // type; an empty collection leaves no choices.
            foreach (var type in accountType)
            {
                ListePieces.Add(type.Libelle);
            }
            // ListePieces is a plain List, so later changes to the account type collection do not
            // reach the picker.
            AccountTypePicker.ItemsSource = ListePieces;
        }
	}
}
