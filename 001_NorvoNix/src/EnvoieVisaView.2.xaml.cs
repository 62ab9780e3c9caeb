using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvoieVisaView : ContentView
    {
        public EnvoieVisaView ()
        {
            InitializeComponent ();
        }

        private DataTemplate CreateAccountTemplate ()
        {
            // Each item gets a freshly built view from CreateAccountItemView, so cards never share
            // controls.
            return new DataTemplate (CreateAccountItemView);
        }

        /// <summary>
        /// Builds one account card with four centred rows: name, type, number, and balance followed
        /// by the fixed "XAF" suffix.
        /// </summary>
        private View CreateAccountItemView ()
        {
            var accountName = CreateLabel ("RobotoRegular", NamedSize.Caption, 1.1);
            accountName.SetBinding (Label.TextProperty, "AccountName");

            var accountType = CreateLabel ("RobotoRegular", NamedSize.Caption, 1.1);
            // Binds through the nested path, so the label stays empty while AccountType is null
            // rather than throwing.
            accountType.SetBinding (Label.TextProperty, "AccountType.Libelle");

            var accountNumber = CreateLabel ("RobotoBold", NamedSize.Small, 1.1);
            accountNumber.SetBinding (Label.TextProperty, "AccountNumber");

            var balance = CreateLabel ("RobotoBold", NamedSize.Small, 1.1);
            balance.SetBinding (Label.TextProperty, "Balance");

            // The currency suffix uses wider letter spacing (1.4) than the balance (1.1) to set it
            // apart visually.
            var currency = CreateLabel ("RobotoBold", NamedSize.Small, 1.4);
            currency.Text = "XAF";

            var balanceLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness (0),
                HorizontalOptions = LayoutOptions.Center
            };
            balanceLayout.Children.Add (balance);
            balanceLayout.Children.Add (currency);

            var detailsLayout = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceAround,
                Direction = FlexDirection.Column,
                AlignItems = FlexAlignItems.Center
            };
            detailsLayout.Children.Add (accountName);
            detailsLayout.Children.Add (accountType);
            detailsLayout.Children.Add (accountNumber);
            detailsLayout.Children.Add (balanceLayout);

            var stack = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            stack.Children.Add (detailsLayout);

            var root = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceAround,
                Direction = FlexDirection.Column
            };
            root.Children.Add (stack);
            return root;
        }

        private Label CreateLabel (string fontKey, NamedSize size, double characterSpacing)
        {
            // Single line with tail truncation, so a long account name ends in an ellipsis instead
            // of growing the card's height.
            return new Label
            {
                TextColor = GetResource<Color> ("PrimaryColor"),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = GetResource<string> (fontKey),
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = characterSpacing,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize (size, typeof (Label))
            };
        }

        /// <summary>
        /// Looks in this view's own resources first, then falls back to the application's, so a key
        /// defined on the view overrides the app-wide one. The cast throws if the stored value is
        /// not a T, and the indexer throws if the key exists in neither dictionary.
        /// </summary>
        private T GetResource<T> (string key)
        {
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
