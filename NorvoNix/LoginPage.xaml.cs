/*
 * Builds a login screen in code and binds its controls to a LoginViewModel for translated text,
 * commands and the busy flag "CanExecute". The login form is a 350-unit panel in the bottom row.
 * OpenLoginForms and CloseLoginForms move it by animating its vertical offset, and ShowPassword
 * switches the password entry between masked and plain text.
 */
namespace NorvoNix
{
    using System;
    using System.Diagnostics;
    using Xamarin.CommunityToolkit.Behaviors;
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.Forms;

    using System.Resources;
    using Newtonsoft.Json;
    using Xamarin.Essentials;
    using System.Diagnostics.CodeAnalysis;
    using Plugin.Messaging;
    using System.Net.Http;
    using System.Threading.Tasks;

    public partial class LoginPage : ContentPage
    {
        Button Drapeau, NouveauCompte;
        Entry Password;
        ImageButton PasswordShow;
        StackLayout LoginFormStack, ActivityIndicatorStack;
        ActivityIndicator ActivityIndicatorform;

        #region Constructeur

        public LoginPage()
        {
            this.InitializeComponent();
            // Every binding set up in InitializeComponent resolves against this view model once it
            // is assigned here.
            BindingContext = new LoginViewModel();
        }

        #endregion

        private void InitializeComponent()
        {
            BackgroundImageSource = "splash.png";

            // Top bar
            Drapeau = new Button
            {
                TextColor = GetResource<Color>("PrimaryColor"),
                HeightRequest = 50,
                FontFamily = GetResource<string>("RobotoRegular"),
                TextTransform = TextTransform.None,
                BackgroundColor = GetResource<Color>("Transparent"),
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.Start
            };
            Drapeau.SetBinding(Button.TextProperty, "CurrentLanguage.Localized");
            Drapeau.SetBinding(Button.CommandProperty, "ChangeLanguageCommand");
            Grid.SetColumn(Drapeau, 0);

            var spacer = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 10000
            };
            Grid.SetColumn(spacer, 1);

            var menuButton = new ImageButton
            {
                Source = "baseline_more_vert_white_24.png",
                HeightRequest = 50,
                WidthRequest = 50,
                BackgroundColor = GetResource<Color>("Transparent"),
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(10)
            };
            menuButton.SetBinding(ImageButton.CommandProperty, "OtherPageCommand");
            Grid.SetColumn(menuButton, 2);

            var topGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(50) }
                },
                Children = { Drapeau, spacer, menuButton }
            };

            var topStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { topGrid }
            };
            Grid.SetRow(topStack, 0);

            // Bottom area
            var loginButton = new Button
            {
                CornerRadius = 40,
                TextTransform = TextTransform.None,
                BorderColor = GetResource<Color>("PrimaryTextColor"),
                BorderWidth = 3,
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                TextColor = GetResource<Color>("PrimaryTextColor"),
                Opacity = 0.7,
                FontFamily = GetResource<string>("RobotoRegular"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                Margin = new Thickness(25, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            loginButton.SetBinding(Button.TextProperty, Translate("Login"));
            loginButton.Clicked += OpenLoginForms;

            NouveauCompte = new Button
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.EndAndExpand,
                TextColor = GetResource<Color>("PrimaryColor"),
                FontSize = 16,
                TextTransform = TextTransform.None,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                FontFamily = GetResource<string>("RobotoBold"),
                BackgroundColor = GetResource<Color>("Transparent")
            };
            NouveauCompte.SetBinding(Button.TextProperty, Translate("NouveauCompte"));
            NouveauCompte.SetBinding(Button.CommandProperty, "NewAccountCommand");
            Grid.SetRow(NouveauCompte, 1);

            var bottomMessage = new Label
            {
                FontFamily = GetResource<string>("RobotoLight"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            bottomMessage.SetBinding(Label.TextProperty, Translate("BottomLoginMessage"));

            var bottomMessageStack = new StackLayout
            {
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                Children = { bottomMessage }
            };
            Grid.SetRow(bottomMessageStack, 2);

            var bottomGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(65) }
                },
                Children = { loginButton, NouveauCompte, bottomMessageStack }
            };
            Grid.SetRow(bottomGrid, 2);

            // Login form header
            var formTitle = new Label
            {
                TextColor = GetResource<Color>("SubTextColor"),
                FontFamily = GetResource<string>("RobotoBlack"),
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            formTitle.SetBinding(Label.TextProperty, Translate("Login"));

            var closeButton = new Button
            {
                ImageSource = "baseline_keyboard_arrow_down_white_24.png",
                BackgroundColor = GetResource<Color>("Transparent"),
                Padding = new Thickness(2),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            closeButton.Clicked += CloseLoginForms;

            var closeFrame = new Frame
            {
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                Padding = new Thickness(0),
                Opacity = 0.9,
                CornerRadius = 100000,
                HeightRequest = 40,
                WidthRequest = 40,
                Content = closeButton
            };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { formTitle, closeFrame }
            };
            Grid.SetRow(headerStack, 0);

            // Phone number
            var phoneIcon = new ImageButton
            {
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                HeightRequest = 20,
                Padding = new Thickness(8),
                WidthRequest = 40,
                IsEnabled = false,
                Margin = new Thickness(-12, 0, 10, 0),
                Source = "baseline_phone_white_24.png"
            };

            var telephone = new Entry
            {
                Keyboard = Keyboard.Numeric,
                FontFamily = GetResource<string>("RobotoRegular"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 16,
                PlaceholderColor = GetResource<Color>("SecondaryTextColor")
            };
            telephone.SetBinding(Entry.PlaceholderProperty, Translate("Telephone"));
            telephone.SetBinding(Entry.TextProperty, "Telephone");
            telephone.Behaviors.Add(new CharactersValidationBehavior
            {
                InvalidStyle = GetResource<Style>("InvalidEntryStyle"),
                ValidStyle = GetResource<Style>("ValidEntryStyle"),
                CharacterType = CharacterType.Any,
                Flags = ValidationFlags.ValidateOnValueChanging,
                MinimumCharacterCount = 9,
                MaximumCharacterCount = 9
            });
            Grid.SetColumn(telephone, 1);

            var phoneGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { phoneIcon, telephone }
            };

            var phoneFrame = new Frame
            {
                HasShadow = true,
                Margin = new Thickness(0, 30, 0, 10),
                Padding = new Thickness(10, 0),
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = GetResource<Color>("PrimaryColor"),
                CornerRadius = 40,
                Content = phoneGrid
            };

            // Password
            var passwordIcon = new ImageButton
            {
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                HeightRequest = 20,
                Padding = new Thickness(8),
                WidthRequest = 40,
                IsEnabled = false,
                Margin = new Thickness(-12, 0, 10, 0),
                Source = "baseline_vpn_key_white_24.png"
            };

            Password = new Entry
            {
                PlaceholderColor = GetResource<Color>("SecondaryTextColor"),
                FontSize = 16,
                FontFamily = GetResource<string>("RobotoRegular"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                IsPassword = true
            };
            Password.SetBinding(Entry.PlaceholderProperty, Translate("Password"));
            Password.SetBinding(Entry.TextProperty, "Password");
            Password.Behaviors.Add(new CharactersValidationBehavior
            {
                InvalidStyle = GetResource<Style>("InvalidEntryStyle"),
                ValidStyle = GetResource<Style>("ValidEntryStyle"),
                CharacterType = CharacterType.Any,
                Flags = ValidationFlags.ValidateOnValueChanging,
                MinimumCharacterCount = 6
            });
            Grid.SetColumn(Password, 1);

            PasswordShow = new ImageButton
            {
                HeightRequest = 30,
                Source = "baseline_visibility_off_white_24.png",
                Padding = new Thickness(10),
                WidthRequest = 40,
                Margin = new Thickness(-10, 0),
                BackgroundColor = GetResource<Color>("PrimaryColor")
            };
            PasswordShow.Clicked += ShowPassword;
            Grid.SetColumn(PasswordShow, 2);

            var passwordGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children = { passwordIcon, Password, PasswordShow }
            };

            var passwordFrame = new Frame
            {
                HasShadow = true,
                Margin = new Thickness(0, 10),
                Padding = new Thickness(10, 0),
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = GetResource<Color>("PrimaryColor"),
                CornerRadius = 40,
                Content = passwordGrid
            };

            // Sign in
            var signInButton = new Button
            {
                CornerRadius = 40,
                Margin = new Thickness(0),
                TextTransform = TextTransform.None,
                BorderColor = GetResource<Color>("PrimaryColor"),
                BackgroundColor = GetResource<Color>("PrimaryColor"),
                TextColor = GetResource<Color>("PrimaryTextColor"),
                FontFamily = GetResource<string>("RobotoRegular"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            signInButton.SetBinding(Button.TextProperty, Translate("SignIn"));
            signInButton.Clicked += OpenLoginForms;
            signInButton.SetBinding(Button.CommandProperty, "LoginCommand");

            var signInFrame = new Frame
            {
                HasShadow = true,
                Margin = new Thickness(0, 10),
                Padding = new Thickness(0),
                HeightRequest = 45,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 40,
                Content = signInButton
            };

            var forgotPasswordButton = new Button
            {
                TextColor = GetResource<Color>("PrimaryColor"),
                FontFamily = GetResource<string>("RobotoRegular"),
                HorizontalOptions = LayoutOptions.End,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Button)),
                BackgroundColor = GetResource<Color>("Transparent"),
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.End,
                TextTransform = TextTransform.None
            };
            forgotPasswordButton.SetBinding(Button.TextProperty, Translate("OubliePass"));
            forgotPasswordButton.SetBinding(Button.CommandProperty, "ForgotPasswordCommand");

            var formStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Children = { phoneFrame, passwordFrame, signInFrame, forgotPasswordButton }
            };
            Grid.SetRow(formStack, 1);

            var formGrid = new Grid
            {
                Margin = new Thickness(20, 20, 20, 5),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { headerStack, formStack }
            };
            Grid.SetRow(formGrid, 2);

            LoginFormStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 350,
                BackgroundColor = GetResource<Color>("PrimaryTextColor"),
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(0),
                Children = { formGrid }
            };
            Grid.SetRow(LoginFormStack, 2);

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60) },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(350) }
                },
                Children = { topStack, bottomGrid, LoginFormStack }
            };

            // Activity indicator
            ActivityIndicatorform = new ActivityIndicator
            {
                Style = GetResource<Style>("ActivityIndicatorStyle")
            };
            ActivityIndicatorform.SetBinding(ActivityIndicator.IsRunningProperty, "CanExecute");
            ActivityIndicatorform.SetBinding(VisualElement.IsVisibleProperty, "CanExecute");

            ActivityIndicatorStack = new StackLayout
            {
                Style = GetResource<Style>("StyleStackLayoutForActivityIndicator"),
                Children = { ActivityIndicatorform }
            };
            ActivityIndicatorStack.SetBinding(VisualElement.IsVisibleProperty, "CanExecute");

            Content = new Grid
            {
                Children = { mainGrid, ActivityIndicatorStack }
            };
        }

        private static T GetResource<T>(string key)
        {
            // Fails if the key is missing from the application resources or holds a value of a
            // different type.
            return (T)Application.Current.Resources[key];
        }

        private static BindingBase Translate(string key)
        {
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private async void OpenLoginForms(object sender, EventArgs e)
        {
            PasswordShow.IsEnabled = true;
            // Each opening clears any password typed earlier.
            Password.Text = null;

            // Opacity
            ActivityIndicatorform.Opacity = 100;

            // All four animations run at the same time, each for 30 ms.
            await Task.WhenAll(
                LoginFormStack.TranslateTo(0, 0, 30, Easing.BounceOut),
                ActivityIndicatorform.TranslateTo(0, 90, 30, Easing.BounceOut),
                ActivityIndicatorform.ColorTo(Color.WhiteSmoke, Color.DarkBlue, v => BackgroundColor = v, 30),
                ActivityIndicatorStack.TranslateTo(0, 90, 30, Easing.BounceOut)
            );

            // If the password was left visible, it is masked again and the eye button is disabled.
            if (!Password.IsPassword)
            {
                Password.IsPassword = true;
                PasswordShow.IsEnabled = false;
            }
        }

        private async void CloseLoginForms(object sender, EventArgs e)
        {
            Password.IsPassword = true;

            // Moving the panel down by 350, its own height, pushes it out of view, and the
            // indicator returns to offset 0.
            await Task.WhenAll(
                LoginFormStack.TranslateTo(0, 350, 30, Easing.BounceOut),
                ActivityIndicatorform.TranslateTo(0, 0, 30, Easing.BounceOut),
                ActivityIndicatorStack.TranslateTo(0, 0, 30, Easing.BounceOut)
            );

        }

        public async void ShowPassword(System.Object sender, System.EventArgs e)
        {

            // Each click flips the masking state.
            Password.IsPassword = !Password.IsPassword;
               
        }


    }
}
