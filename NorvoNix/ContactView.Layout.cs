/*
 * Builds this view's layout in code: a fixed-size white view holding a three-row grid, with a
 * localized description in row 1 and a vertically scrolling list of agency cards in row 2.
 * CreateAgencyFrame builds each card and uses CreateDetailLabel for the address and phone lines.
 * All of them read colors and font names through GetResource, so Application.Current and its
 * resource keys must exist before InitializeComponent runs.
 */
using NorvoNix.Resources;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    public partial class ContactView : ContentView
    {
        /// <summary>
        /// The description binds to the indexer of LocalizationResourceManager.Current, with the
        /// key inside brackets, so its text follows the current culture.
        /// </summary>
        private void InitializeComponent()
        {
            HeightRequest = 1000d;
            WidthRequest = 1000d;
            BackgroundColor = Color.White;
            Margin = new Thickness(0d, 50d, 0d, 0d);

            var contentGrid = new Grid { RowSpacing = 0d };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3d, GridUnitType.Star) });

            var descriptionGrid = new Grid
            {
                Padding = new Thickness(20d, 20d, 20d, 0d),
                BackgroundColor = GetResource<Color>("BackgroudColorWhite")
            };
            Grid.SetRow(descriptionGrid, 1);

            var descriptionLabel = new Label
            {
                MaxLines = 2,
                CharacterSpacing = 1.5,
                LineHeight = 1.3,
                TextColor = GetResource<Color>("SubTextColor")
            };
            descriptionLabel.SetBinding(Label.TextProperty,
                new Binding("[NosAgencesDescription]", BindingMode.OneWay, source: LocalizationResourceManager.Current));
            descriptionGrid.Children.Add(descriptionLabel);
            contentGrid.Children.Add(descriptionGrid);

            var agenciesGrid = new Grid { BackgroundColor = GetResource<Color>("BackgroudColorWhite") };
            Grid.SetRow(agenciesGrid, 2);

            var agenciesList = new StackLayout { Spacing = 2d };
            agenciesList.Children.Add(CreateAgencyFrame("AGENCE CENTRALE",
                "Ville Exemple, 1 rue Fictive",
                "Tél. 555 000 001 / 555 000 002 / 555 000 003"));
            agenciesList.Children.Add(CreateAgencyFrame("AGENCE DE MENDONG",
                "Ville Exemple, 2 rue Fictive",
                "Tél. 555 000 011 / 555 000 012"));
            agenciesList.Children.Add(CreateAgencyFrame("AGENCE DE MOKOLO MESSA",
                "Ville Exemple, 3 rue Fictive",
                "Tél. 555 000 021 / 555 000 022"));
            agenciesList.Children.Add(CreateAgencyFrame("AGENCE D'EKOUNOU",
                "Ville Exemple, 1 rue Fictive",
                "Tél. 555 000 001 / 555 000 002 / 555 000 003"));
            agenciesList.Children.Add(CreateAgencyFrame("AGENCE D'AKWA",
                "Autre Ville, 4 rue Fictive",
                "Tél. 555 000 031 / 555 000 032"));
            agenciesList.Children.Add(CreateAgencyFrame("AGENCE DE MVOG-MBI",
                "Ville Exemple, 5 rue Fictive",
                "Tél. 555 000 041 / 555 000 042"));

            var scrollView = new ScrollView
            {
                Margin = new Thickness(10d),
                BackgroundColor = GetResource<Color>("BackgroudColorWhite"),
                Orientation = ScrollOrientation.Vertical,
                Content = agenciesList
            };
            agenciesGrid.Children.Add(scrollView);
            contentGrid.Children.Add(agenciesGrid);

            var rootGrid = new Grid();
            rootGrid.Children.Add(contentGrid);
            Content = rootGrid;
        }

        private static Frame CreateAgencyFrame(string name, string address, string phone)
        {
            var textStack = new StackLayout();
            textStack.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                FontFamily = GetResource<string>("RobotoBold"),
                TextColor = GetResource<Color>("PrimaryColor"),
                Text = name
            });
            textStack.Children.Add(CreateDetailLabel(address));
            textStack.Children.Add(CreateDetailLabel(phone));

            var cardStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal
            };
            cardStack.Children.Add(textStack);
            // EndAndExpand takes the leftover width, pushing the image to the card's right edge.
            cardStack.Children.Add(new Image
            {
                Source = "Agences.jpg",
                HeightRequest = 50d,
                WidthRequest = 40d,
                HorizontalOptions = LayoutOptions.EndAndExpand
            });

            var frame = new Frame
            {
                HasShadow = true,
                CornerRadius = 5f,
                BackgroundColor = Color.White,
                Content = cardStack
            };
            Grid.SetRow(frame, 0);
            return frame;
        }

        private static Label CreateDetailLabel(string text)
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = GetResource<string>("RobotoRegular"),
                MaxLines = 2,
                CharacterSpacing = 1.5,
                LineHeight = 1.3,
                TextColor = GetResource<Color>("SubTextColor"),
                Text = text
            };
        }

        private static T GetResource<T>(string key)
        {
            // A missing key throws from the indexer, and a value of another type fails the cast.
            return (T)Application.Current.Resources[key];
        }
    }
}
