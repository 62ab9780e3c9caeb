/*
 * Shows a carousel of bank accounts for a send screen and binds the view to a new
 * EnvoieVisaViewModel. The carousel's item views are built in code rather than XAML:
 * AccountItemTemplate builds a fresh view tree for each account, with labels bound to that
 * account's name, type, number and balance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvoieCompteBancaireView : ContentView {
        public EnvoieCompteBancaireView() {
            // This must run before AccountCarousel is touched, because it creates the named XAML
            // elements; the next line would otherwise hit a null field.
            InitializeComponent();
            // A DataTemplate built from a factory calls LoadDataTemplate for each item it creates,
            // so no two items share label instances.
            AccountCarousel.ItemTemplate = new DataTemplate(new AccountItemTemplate().LoadDataTemplate);
            // The card-transfer view model fits: its send says coming soon.
            BindingContext = new EnvoieVisaViewModel();
        }

        private sealed partial class AccountItemTemplate {
            internal object LoadDataTemplate() {
                // Bindings are by property path against each item's BindingContext;
                // "AccountType.Libelle" follows a nested property of the item.
                var accountNameLabel = CreateLabel("RobotoRegular", NamedSize.Caption, 1.1);
                accountNameLabel.SetBinding(Label.TextProperty, "AccountName");

                var accountTypeLabel = CreateLabel("RobotoRegular", NamedSize.Caption, 1.1);
                accountTypeLabel.SetBinding(Label.TextProperty, "AccountType.Libelle");

                var accountNumberLabel = CreateLabel("RobotoBold", NamedSize.Small, 1.1);
                accountNumberLabel.SetBinding(Label.TextProperty, "AccountNumber");

                var balanceLabel = CreateLabel("RobotoRegular", NamedSize.Small, 1.1);
                balanceLabel.SetBinding(Label.TextProperty, "Balance");

                var currencyLabel = CreateLabel("RobotoRegular", NamedSize.Small, 1.4);
                // The currency is fixed text, not bound, so every balance reads as that currency
                // whatever the account holds.
                currencyLabel.Text = "XAF";

                // Balance and currency sit side by side in one centred row, which is placed under
                // the account number.
                var balanceLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0.0),
                    HorizontalOptions = LayoutOptions.Center
                };
                balanceLayout.Children.Add(balanceLabel);
                balanceLayout.Children.Add(currencyLabel);

                // A vertical flex column with SpaceAround spreads name, type, number and balance
                // row evenly over the height.
                var accountLayout = new FlexLayout {
                    JustifyContent = FlexJustify.SpaceAround,
                    Direction = FlexDirection.Column,
                    AlignItems = FlexAlignItems.Center
                };
                accountLayout.Children.Add(accountNameLabel);
                accountLayout.Children.Add(accountTypeLabel);
                accountLayout.Children.Add(accountNumberLabel);
                accountLayout.Children.Add(balanceLayout);

                var containerLayout = new StackLayout {
                    Spacing = 0.0,
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                containerLayout.Children.Add(accountLayout);

                var rootLayout = new FlexLayout {
                    JustifyContent = FlexJustify.SpaceAround,
                    Direction = FlexDirection.Column
                };
                rootLayout.Children.Add(containerLayout);
                return rootLayout;
            }

            /// <summary>
            /// Gives every label the same style: one line, cut off with a trailing ellipsis, and
            /// centred. The NamedSize is turned into a point size for Label on the current
            /// platform.
            /// </summary>
            private static Label CreateLabel(string fontFamilyKey, NamedSize fontSize, double characterSpacing) {
                var label = new Label {
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    CharacterSpacing = characterSpacing,
                    FontSize = Device.GetNamedSize(fontSize, typeof(Label))
                };
                // Colour and font come from resource keys, not fixed values, so a label updates if
                // those resources change; fontFamilyKey must name a resource.
                label.SetDynamicResource(Label.TextColorProperty, "PrimaryColor");
                label.SetDynamicResource(Label.FontFamilyProperty, fontFamilyKey);
                return label;
            }
        }
    }
}
