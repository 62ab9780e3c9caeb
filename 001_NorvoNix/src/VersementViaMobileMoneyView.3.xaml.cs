using Plugin.Messaging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersementViaMobileMoneyView : ContentView
    {
        /// <summary>
        /// One operator card: logo and name inside a shadowed frame.
        /// </summary>
        private DataTemplate CreateOperatorItemTemplate()
        {
            // The factory runs once per item, so every card gets its own views; "Logo" and "Nom"
            // bind against that item.
            return new DataTemplate(() =>
            {
                var logo = new Image();
                logo.SetBinding(Image.SourceProperty, "Logo");

                var name = new Label
                {
                    TextColor = (Color)FindResource("PrimaryColor"),
                    FontFamily = (string)FindResource("RobotoRegular"),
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
                // This order puts the logo to the left of the name in the horizontal row.
                content.Children.Add(logo);
                content.Children.Add(name);

                var frame = new Frame
                {
                    HasShadow = true,
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    CornerRadius = 5,
                    BorderColor = (Color)FindResource("Transparent"),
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

        /// <summary>
        /// The view's own resources take precedence over application-wide ones. A key found in
        /// neither makes the indexer throw, and the casts above fail if the value has another type.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
