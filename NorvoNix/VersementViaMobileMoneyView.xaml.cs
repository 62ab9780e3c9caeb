/*
 * Builds the item templates for the account carousel and the operator collection declared in the
 * compiled XAML, and attaches a new view model as the binding context. Each account item stacks
 * labels bound to the account's name, type, number and balance, followed by a fixed currency
 * label. Each operator item is a shadowed frame that holds a logo and a name. Colours and fonts
 * come from LookupResource, which checks the view's own resources first and then the
 * application's, and the named controls exist only after InitializeComponent has run.
 */
using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VersementViaMobileMoneyView : ContentView
	{
		/// <summary>
		/// The layout comes from the compiled XAML; the templates and the view model are set here.
		/// </summary>
		public VersementViaMobileMoneyView()
		{
			// This must run first, because it creates AccountCarousel and OperatorCollection,
			// which the next two lines use.
			InitializeComponent();
			// The method itself is passed as the factory, so the template calls it for each
			// realized item and every item gets its own layout tree, bound to that item.
			AccountCarousel.ItemTemplate = new DataTemplate(CreateAccountTemplate);
			// Unlike the line above, this method is called once here and returns the finished
			// DataTemplate.
			OperatorCollection.ItemTemplate = CreateOperatorItemTemplate();
			BindingContext = new VersementViaMobileMoneyViewModel();
		}

        private object CreateAccountTemplate()
        {
            var root = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceAround,
                Direction = FlexDirection.Column,
            };

            var container = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            var details = new FlexLayout
            {
                JustifyContent = FlexJustify.SpaceAround,
                Direction = FlexDirection.Column,
                AlignItems = FlexAlignItems.Center,
            };

            // Binding paths are relative to the carousel item, and "AccountType.Libelle" walks
            // into a nested property. The number uses bold at Small size, which stands out against
            // the two Caption-sized labels.
            details.Children.Add(CreateAccountLabel("AccountName", "RobotoRegular", NamedSize.Caption));
            details.Children.Add(CreateAccountLabel("AccountType.Libelle", "RobotoRegular", NamedSize.Caption));
            details.Children.Add(CreateAccountLabel("AccountNumber", "RobotoBold", NamedSize.Small));

            var balanceRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
            };

            balanceRow.Children.Add(CreateAccountLabel("Balance", "RobotoRegular", NamedSize.Small));

            // The currency text is a literal rather than a binding, so every account shows "XAF"
            // after its balance.
            var currencyLabel = new Label
            {
                Text = "XAF",
                TextColor = (Color)LookupResource("PrimaryColor"),
                CharacterSpacing = 1.4,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = (string)LookupResource("RobotoRegular"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };
            balanceRow.Children.Add(currencyLabel);

            // Nesting runs root, container, details, with the horizontal balance row as the last
            // child of details.
            details.Children.Add(balanceRow);
            container.Children.Add(details);
            root.Children.Add(container);
            return root;
        }

        /// <summary>
        /// fontKey is a resource key, not a font name, and the cast to string needs that resource
        /// to hold a string.
        /// </summary>
        private Label CreateAccountLabel(string path, string fontKey, NamedSize fontSize)
        {
            var label = new Label
            {
                TextColor = (Color)LookupResource("PrimaryColor"),
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontFamily = (string)LookupResource(fontKey),
                HorizontalOptions = LayoutOptions.Center,
                CharacterSpacing = 1.1,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(fontSize, typeof(Label)),
            };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// The ResourceDictionary indexer throws KeyNotFoundException when the key is in neither
        /// this view's resources nor the application's resources.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current.Resources[key];
        }

        private DataTemplate CreateOperatorItemTemplate()
        {
            // This lambda runs once per realized operator item, so the resource lookups below are
            // repeated for each item.
            return new DataTemplate(() =>
            {
                var logo = new Image();
                logo.SetBinding(Image.SourceProperty, "Logo");

                var name = new Label
                {
                    TextColor = (Color)LookupResource("PrimaryColor"),
                    FontFamily = (string)LookupResource("RobotoRegular"),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = 14
                };
                name.SetBinding(Label.TextProperty, "Nom");

                var content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                content.Children.Add(logo);
                content.Children.Add(name);

                // The frame supplies the shadow and the rounded corners, with its border colour
                // taken from the "Transparent" resource key.
                var frame = new Frame
                {
                    HasShadow = true,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    CornerRadius = 5,
                    BorderColor = (Color)LookupResource("Transparent"),
                    Content = content
                };

                var root = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                root.Children.Add(frame);
                return root;
            });
        }
	}
}
