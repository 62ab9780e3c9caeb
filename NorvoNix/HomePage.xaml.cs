/*
 * Shows a home screen with one swappable content view in its centre and a menu panel that swings
 * in and out by rotation. The constructor binds a new HomeViewModel and puts the passed view, or a
 * MyAccountsView, into DynamicContent. ShowMenu opens or closes the panel through Show and Hide
 * and uses isShow to track which state it asked for. MenuTapped reads the tapped item's Menu key
 * and swaps in the matching view. It then sets the title from that item, closes the panel and
 * resets isShow. It sets HomeViewModel.CanExecute to true while it works and back to false when it
 * finishes or fails.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using System.Threading.Tasks;
using Xamarin.Essentials;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Records whether the panel was last asked to open. ShowMenu and MenuTapped set it right
        /// after calling Show or Hide, before the animation finishes.
        /// </summary>
        public bool isShow = false;
        HomeViewModel HomeViewModel;

        public HomePage(View view = null)
        {

            
            InitializeComponent();


            HomeViewModel = new HomeViewModel();
            BindingContext = HomeViewModel;
            // Clearing before adding keeps DynamicContent to a single child view. Every MenuTapped
            // case follows the same clear-then-add step.
            DynamicContent.Children.Clear();
            if (view == null)
            {
                DynamicContent.Children.Add(new MyAccountsView());
            }
            else
            {
                DynamicContent.Children.Add(view);
            }
        }


        /// <summary>
        /// The fades are not awaited, so they run at the same time as the 800 ms rotation back to 0
        /// degrees. Being async void, the call returns to ShowMenu as soon as the rotation starts.
        /// </summary>
        async void Show()
        {
            TitleTxt.FadeTo(0, 250);
            CloseButtonAbsolu.FadeTo(1,250);
            MenuItemsView.FadeTo(1,250);
            // An anchor of 0.05 on both axes puts the pivot near the top-left corner, so the panel
            // swings around that corner rather than its centre.
            MainMenuView.AnchorX = MainMenuView.AnchorY = 0.05;
            HeaderView.IsVisible   = false;
            await MainMenuView.RotateTo(0, 800, Easing.SinInOut);
        }


        async void Hide()
        {
            TitleTxt.FadeTo(1, 250);
            CloseButtonAbsolu.FadeTo(0,250);
            MenuItemsView.FadeTo(0,250);
            MainMenuView.AnchorX = MainMenuView.AnchorY = 0.05;
            HeaderView.IsVisible   = true;
            // Turns the panel -90 degrees, a quarter turn from upright around the same pivot. This
            // takes 1000 ms, against 800 ms for Show.
            await MainMenuView.RotateTo(-90, 1000, Easing.SinInOut);
        }



        /// <summary>
        /// Because Show and Hide return at their first await, a second tap can reverse the panel
        /// while an animation is still running.
        /// </summary>
        void ShowMenu(object sender, EventArgs e)
        {
            if (isShow)
            {
                Hide();
                isShow = false;
            }
            else
            {
                Show();
                isShow = true;
            }

        }

        void Logout(object sender, EventArgs e)
        {
            TraitementFunction.Deconnexion();

        }
    
       

        [Obsolete]
        async void MenuTapped(object sender, EventArgs e)
        {
            // Awaiting the 10 ms delay lets the rest of the handler run after control has returned
            // to the caller.
            await Task.Delay(10);

            HomeViewModel.CanExecute = true;

            try
            {
                // The sender must be a StackLayout whose BindingContext is a Menu. Otherwise the
                // as-casts give null, and the resulting exception lands in the catch below. For
                // example, the key "Aide" shows HelpView under that item's Title.
                switch (((sender as StackLayout).BindingContext as Menu).Key)
                {
                    case "MobileMoney":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new EnvoieMobileMoneyView());
                        break;
                    case "CompteBancaire":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new EnvoieCompteBancaireView());
                        break;
                    case "AchatCredit":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new AchatCreditView());
                        break;
                    case "VMobileMoney":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new VersementViaMobileMoneyView());
                        break;
                    case "Historique":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new HistoriqueView());
                        break;
                    case "HistoriqueMobile":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new HistoriqueMobileView());
                        break;
                    case "MesComptes":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new MyAccountsView());
                        break;
                    case "UpdatePass":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new UpdatePassView());
                        break;
                    case "UpdatePin":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new UpdatePinView());
                        break;
                    case "Aide":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new HelpView());
                        break;
                    case "Contact":
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new ContactView());
                        break;





                    // An unrecognised key falls back to MyAccountsView, the same view the
                    // constructor uses by default. The title still comes from the tapped item.
                    default:
                        TitleTxt.Text = ((sender as StackLayout).BindingContext as Menu).Title;
                        DynamicContent.Children.Clear();
                        DynamicContent.Children.Add(new MyAccountsView());
                        break;
                }

                // After a successful selection the panel closes and isShow is reset, so the next
                // ShowMenu opens it again.
                Hide();
                isShow = false;


                HomeViewModel.CanExecute = false;
            }
            catch
            {
                // On any exception the panel stays as it was, isShow keeps its value, and only
                // CanExecute is reset.
                HomeViewModel.CanExecute = false;
            }







        }
    }


}
