/*
 * Sets up a view whose binding context is a view model over the given account types, and fills the
 * IdentityType control with each type's Libelle, in collection order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAccountViewStape1 : ContentView
    {
        List<string> ListePieces = new List<string>();
        public AddAccountViewStape1(ObservableCollection<AccountType> accountType)
        {
            InitializeComponent();
            BindingContext = new AddAccountViewModel(accountType);

            foreach (var item in accountType)
            {
                ListePieces.Add(item.Libelle);
            }

            // The List is a snapshot taken here and raises no change notifications, so account
            // types added later are not shown.
            IdentityType.ItemsSource = ListePieces;
        }
    }
}
