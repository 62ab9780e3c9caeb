/*
 * Builds the agencies page in code as a three-row grid: a header with a back button and translated
 * title, a translated description, and a scrolling list of agency cards. CreateAgencyCard makes
 * each card by stacking a bold name and two detail labels beside an image inside a shadowed frame.
 * Colours and fonts are read from the application's resource dictionary through GetResource, so
 * those keys must exist before the page is built.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    public partial class AgencesPages : ContentPage
    {
        /// <summary>
        /// Only the third row uses star height, so the list gets the space left after the first two
        /// rows size to their content, and its scroll view holds the cards.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = Color.White;

            var pageGrid = new Grid { RowSpacing = 0 };
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });

            var header = new StackLayout
            {
                WidthRequest = 1000,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(20)
            };
            Grid.SetRow(header, 0);

            var backButton = new Button
            {
                ImageSource = "baseline_keyboard_arrow_left_white_24.png",
                BorderColor = Color.Transparent,
                HeightRequest = 30,
                WidthRequest = 30,
                CornerRadius = 100,
                BackgroundColor = GetResource<Color>("PrimaryColor")
            };
            backButton.Clicked += BackToOtherPage;
            header.Children.Add(backButton);

            var titleLabel = new Label
            {
                FontFamily = GetResource<string>("RobotoLight"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(20, 0),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = GetResource<Color>("PrimaryColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleLabel.SetBinding(Label.TextProperty, Translate("NosAgences"));
            header.Children.Add(titleLabel);
            pageGrid.Children.Add(header);

            var descriptionGrid = new Grid
            {
                Padding = new Thickness(20, 20, 20, 0),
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
            descriptionLabel.SetBinding(Label.TextProperty, Translate("NosAgencesDescription"));
            descriptionGrid.Children.Add(descriptionLabel);
            pageGrid.Children.Add(descriptionGrid);

            var listGrid = new Grid
            {
                BackgroundColor = GetResource<Color>("BackgroudColorWhite")
            };
            Grid.SetRow(listGrid, 2);

            var agencies = new StackLayout { Spacing = 2 };
            agencies.Children.Add(CreateAgencyCard("AGENCE CENTRALE", "Centre-ville, Rue Exemple 1", "Tél. 200 000 001 / 600 000 001 / 690 000 001"));
            agencies.Children.Add(CreateAgencyCard("AGENCE NORD", "Quartier Nord, Rue Exemple 2", "Tél. 200 000 002 / 690 000 002"));
            agencies.Children.Add(CreateAgencyCard("AGENCE OUEST", "Quartier Ouest, Rue Exemple 3", "Tél. 200 000 003 / 690 000 003"));
            agencies.Children.Add(CreateAgencyCard("AGENCE EST", "Centre-ville, Rue Exemple 1", "Tél. 200 000 001 / 600 000 001 / 690 000 001"));
            agencies.Children.Add(CreateAgencyCard("AGENCE SUD", "Quartier Sud, Rue Exemple 5", "Tél. 200 000 005 / 690 000 005"));
            agencies.Children.Add(CreateAgencyCard("AGENCE DU PARC", "Quartier du Parc, Rue Exemple 6", "Tél. 200 000 006 / 690 000 006"));

            var scrollView = new ScrollView
            {
                Margin = new Thickness(10),
                BackgroundColor = GetResource<Color>("BackgroudColorWhite"),
                Orientation = ScrollOrientation.Vertical,
                Content = agencies
            };
            listGrid.Children.Add(scrollView);
            pageGrid.Children.Add(listGrid);

            var root = new Grid();
            root.Children.Add(pageGrid);
            Content = root;
        }

        private View CreateAgencyCard(string name, string address, string phone)
        {
            var details = new StackLayout();
            details.Children.Add(new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                FontFamily = GetResource<string>("RobotoBold"),
                TextColor = GetResource<Color>("PrimaryColor"),
                Text = name
            });
            details.Children.Add(CreateDetailLabel(address));
            details.Children.Add(CreateDetailLabel(phone));

            var row = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal
            };
            // The details are added first so the image, with EndAndExpand, sits at the right end
            // of the row.
            row.Children.Add(details);
            row.Children.Add(new Image
            {
                Source = "Agences.jpg",
                HeightRequest = 50,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.EndAndExpand
            });

            return new Frame
            {
                HasShadow = true,
                CornerRadius = 5,
                BackgroundColor = Color.White,
                Content = row
            };
        }

        private Label CreateDetailLabel(string text)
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
            // The cast throws when the stored value is not a T, for example when Color is asked
            // for under a font-name key.
            return (T)Application.Current.Resources[key];
        }

        private static BindingBase Translate(string key)
        {
            // The label text is bound rather than set, taking its value from the binding the
            // extension provides for the key.
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
