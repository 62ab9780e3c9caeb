/*
 * Builds the second step of the account-creation screen in code, with every binding resolved
 * against the page's BindingContext. InitializeComponent stacks a header, step indicator,
 * separator, caption, form and continue bar, then lays a busy overlay over them. Small factory
 * methods build the repeated pieces. All colors, fonts and styles come from application resources
 * through Resource, so those keys must exist before the constructor runs.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Extensions;

namespace NorvoNix
{
    public partial class RegisterPage2 : ContentPage
    {
        public RegisterPage2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rows 0–3 and 5 are Auto, so they take only their content height, while the Star row 4
        /// gives the form the remaining space and pushes the continue bar to the bottom. The outer
        /// grid puts the page and the busy overlay in one cell; the overlay is added second, so it
        /// draws on top and shows while CanExecute is true.
        /// </summary>
        private void InitializeComponent()
        {
            var backButton = new Button
            {
                ImageSource = "baseline_keyboard_arrow_left_white_24.png",
                BorderColor = Color.Transparent,
                HeightRequest = 40,
                WidthRequest = 40,
                CornerRadius = 100,
                BackgroundColor = Resource<Color>("PrimaryColor")
            };
            backButton.SetBinding(Button.CommandProperty, "BackToPreviosPageCommand");

            var titleLabel = new Label
            {
                FontFamily = Resource<string>("RobotoLight"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Resource<Color>("PrimaryColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            titleLabel.SetBinding(Label.TextProperty, Translate("PageNouveauCompte"));

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(20),
                Children = { backButton, titleLabel }
            };
            Grid.SetRow(header, 0);

            var firstStep = StepButton("1", "PrimaryColor", 0);
            firstStep.FontFamily = Resource<string>("RobotoRegular");

            var steps = new Grid
            {
                ColumnSpacing = 0,
                Padding = new Thickness(40, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    firstStep,
                    StepConnector("PrimaryColor", 1),
                    StepButton("2", "PrimaryColor", 2),
                    StepConnector("SecondaryTextColor", 3),
                    StepButton("3", "SecondaryTextColor", 4)
                }
            };
            Grid.SetRow(steps, 1);

            var separator = new BoxView
            {
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20, 0),
                BackgroundColor = Resource<Color>("PrimaryColor")
            };
            Grid.SetRow(separator, 2);

            var stepLabel = new Label
            {
                FontFamily = Resource<string>("RobotoLight"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(15, 5),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Resource<Color>("SecondaryTextColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stepLabel.SetBinding(Label.TextProperty, Translate("EtapeCreationCompte02"));
            Grid.SetRow(stepLabel, 3);

            var accountTypePicker = new Picker
            {
                TextColor = Color.Black,
                TitleColor = Color.Gray
            };
            accountTypePicker.SetBinding(Picker.TitleProperty, Translate("TypeCompte"));
            accountTypePicker.SetBinding(Picker.SelectedItemProperty, "TypeCompte");
            AccountTypePicker = accountTypePicker;

            var form = new FlexLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                Direction = FlexDirection.Column,
                JustifyContent = FlexJustify.SpaceEvenly,
                Children =
                {
                    FieldSection("TypeCompte", "baseline_credit_card_white_24.png", accountTypePicker),
                    FieldSection("NumeroCompte", "baseline_credit_card_white_24.png", NumericEntry("xxxxxxxxxxxxxxxxxx", "NewAccount.AccountNumber", 18)),
                    FieldSection("CodeAgent", "baseline_phone_white_24.png", NumericEntry("OU890324C", "NewApplicationUser.AgentCode", 6))
                }
            };
            Grid.SetRow(form, 4);

            var continueButton = new Button
            {
                CornerRadius = 40,
                TextTransform = TextTransform.None,
                BorderColor = Resource<Color>("PrimaryColor"),
                CharacterSpacing = 1.4,
                BackgroundColor = Color.White,
                TextColor = Resource<Color>("PrimaryColor"),
                FontFamily = Resource<string>("RobotoRegular"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            continueButton.SetBinding(Button.TextProperty, Translate("Continuer"));
            continueButton.SetBinding(Button.CommandProperty, "NextAccountCommand");
            Grid.SetColumn(continueButton, 0);
            Grid.SetColumnSpan(continueButton, 2);

            var arrowImage = new Image
            {
                HeightRequest = 35,
                WidthRequest = 35,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                Source = "baseline_keyboard_arrow_right_white_24.png",
                BackgroundColor = Resource<Color>("PrimaryColor")
            };
            Grid.SetColumn(arrowImage, 1);

            var continueFrame = new Frame
            {
                HasShadow = true,
                Margin = new Thickness(10, 10),
                Padding = new Thickness(0),
                HeightRequest = 40,
                BorderColor = Resource<Color>("PrimaryColor"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 40,
                Content = new Grid
                {
                    BackgroundColor = Resource<Color>("PrimaryTextColor"),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    Children = { continueButton, arrowImage }
                }
            };
            Grid.SetRow(continueFrame, 5);

            var body = new Grid
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { header, steps, separator, stepLabel, form, continueFrame }
            };

            var page = new Grid
            {
                BackgroundColor = Resource<Color>("PrimaryTextColor"),
                RowSpacing = 0,
                Children = { body }
            };

            var busyIndicator = new ActivityIndicator
            {
                Style = Resource<Style>("ActivityIndicatorStyle")
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "CanExecute");
            busyIndicator.SetBinding(IsVisibleProperty, "CanExecute");

            var busyLayout = new StackLayout
            {
                Style = Resource<Style>("StyleStackLayoutForActivityIndicator"),
                Children = { busyIndicator }
            };
            busyLayout.SetBinding(IsVisibleProperty, "CanExecute");

            Content = new Grid
            {
                Children = { page, busyLayout }
            };
        }

        /// <summary>
        /// Returns a 40-unit round step marker for the given step-grid column; backgroundKey must
        /// name a Color resource.
        /// </summary>
        private Button StepButton(string text, string backgroundKey, int column)
        {
            var button = new Button
            {
                Text = text,
                TextColor = Resource<Color>("PrimaryTextColor"),
                HeightRequest = 40,
                WidthRequest = 40,
                CornerRadius = 100,
                BackgroundColor = Resource<Color>(backgroundKey)
            };
            Grid.SetColumn(button, column);
            return button;
        }

        private BoxView StepConnector(string colorKey, int column)
        {
            // The -1 horizontal margin lets the bar overlap each neighbouring circle by one unit
            // so no gap shows between them.
            var connector = new BoxView
            {
                HeightRequest = 10,
                BackgroundColor = Resource<Color>(colorKey),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(-1, 0)
            };
            Grid.SetColumn(connector, column);
            return connector;
        }

        /// <summary>
        /// Puts a caption above a rounded frame whose grid holds the icon in the Auto column and
        /// the input in the Star column.
        /// </summary>
        private StackLayout FieldSection(string titleKey, string icon, View input)
        {
            var title = new Label
            {
                FontFamily = Resource<string>("RobotoLight"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Padding = new Thickness(10, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Resource<Color>("PrimaryColor"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            title.SetBinding(Label.TextProperty, Translate(titleKey));
            Grid.SetColumn(title, 1);

            // Disabled because the icon is only decorative.
            var iconButton = new ImageButton
            {
                BackgroundColor = Resource<Color>("PrimaryColor"),
                HeightRequest = 20,
                Padding = new Thickness(8),
                WidthRequest = 40,
                IsEnabled = false,
                Margin = new Thickness(-12, 0, 10, 0),
                Source = icon
            };

            Grid.SetColumn(input, 1);

            var frame = new Frame
            {
                HasShadow = true,
                Margin = new Thickness(0, 0, 0, 10),
                Padding = new Thickness(10, 0),
                MinimumHeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Resource<Color>("PrimaryColor"),
                CornerRadius = 40,
                Content = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Children = { iconButton, input }
                }
            };

            return new StackLayout
            {
                Children = { title, frame }
            };
        }

        private Entry NumericEntry(string placeholder, string path, int length)
        {
            var entry = new Entry
            {
                Keyboard = Keyboard.Numeric,
                FontFamily = Resource<string>("RobotoRegular"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                PlaceholderColor = Resource<Color>("SecondaryTextColor"),
                Placeholder = placeholder
            };
            entry.SetBinding(Entry.TextProperty, path);
            // The minimum and maximum counts are both length, so only text of exactly that many
            // characters gets ValidStyle; with length 18, 17 or 19 characters are invalid. The
            // check runs as the value changes.
            entry.Behaviors.Add(new CharactersValidationBehavior
            {
                InvalidStyle = Resource<Style>("InvalidEntryStyle"),
                ValidStyle = Resource<Style>("ValidEntryStyle"),
                CharacterType = CharacterType.Any,
                Flags = ValidationFlags.ValidateOnValueChanging,
                MinimumCharacterCount = length,
                MaximumCharacterCount = length
            });
            return entry;
        }

        private static BindingBase Translate(string key)
        {
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T Resource<T>(string key)
        {
            // A missing key or a value of another type makes this throw.
            return (T)Application.Current.Resources[key];
        }
    }
}
