/*
 * Builds the registration page in code; bindings resolve against the page's binding context.
 */
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    public partial class RegisterPage1 : ContentPage
    {
        /// <summary>
        /// Overlays a loading indicator on the form, shown while "CanExecute" is true.
        /// </summary>
        private void InitializeComponent()
        {
            object Resource(string key) => Application.Current.Resources[key];
            BindingBase Translate(string key) => new TranslateExtension { Text = key }.ProvideValue(null);

            IdentityType = new Picker();
            var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
            Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("IdentityType", IdentityType);
            if (IdentityType.StyleId == null)
                IdentityType.StyleId = "IdentityType";

            var registerPage1Grid = new Grid();
            registerPage1Grid.BackgroundColor = (Color)Resource("PrimaryTextColor");
            registerPage1Grid.RowSpacing = 0;

            var firstRegisterPageGrid = new Grid();
            firstRegisterPageGrid.Padding = new Thickness(0);
            firstRegisterPageGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            firstRegisterPageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            firstRegisterPageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            firstRegisterPageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            firstRegisterPageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            firstRegisterPageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            firstRegisterPageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header
            var headerStackLayout = new StackLayout();
            Grid.SetRow(headerStackLayout, 0);
            headerStackLayout.Orientation = StackOrientation.Horizontal;
            headerStackLayout.HorizontalOptions = LayoutOptions.Center;
            headerStackLayout.Margin = new Thickness(20);

            var backToLoginButton = new Button();
            backToLoginButton.ImageSource = "baseline_keyboard_arrow_left_white_24.png";
            backToLoginButton.SetBinding(Button.CommandProperty, "BackToLoginCommand");
            backToLoginButton.BorderColor = Color.Transparent;
            backToLoginButton.HeightRequest = 40;
            backToLoginButton.WidthRequest = 40;
            backToLoginButton.CornerRadius = 100;
            backToLoginButton.BackgroundColor = (Color)Resource("PrimaryColor");
            headerStackLayout.Children.Add(backToLoginButton);

            var registerPage1Label = new Label();
            registerPage1Label.FontFamily = (string)Resource("RobotoLight");
            registerPage1Label.SetBinding(Label.TextProperty, Translate("PageNouveauCompte"));
            registerPage1Label.HorizontalOptions = LayoutOptions.CenterAndExpand;
            registerPage1Label.HorizontalTextAlignment = TextAlignment.Center;
            registerPage1Label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            registerPage1Label.TextColor = (Color)Resource("PrimaryColor");
            registerPage1Label.VerticalOptions = LayoutOptions.CenterAndExpand;
            headerStackLayout.Children.Add(registerPage1Label);
            firstRegisterPageGrid.Children.Add(headerStackLayout);

            // Step circles
            var circlesGrid = new Grid();
            Grid.SetRow(circlesGrid, 1);
            circlesGrid.ColumnSpacing = 0;
            circlesGrid.Padding = new Thickness(40, 10);
            circlesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            circlesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            circlesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            circlesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            circlesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var circle1 = new Button();
            Grid.SetColumn(circle1, 0);
            circle1.Text = "1";
            circle1.TextColor = (Color)Resource("PrimaryTextColor");
            circle1.HeightRequest = 40;
            circle1.WidthRequest = 40;
            circle1.CornerRadius = 100;
            circle1.BackgroundColor = (Color)Resource("PrimaryColor");
            circle1.FontFamily = (string)Resource("RobotoRegular");
            circlesGrid.Children.Add(circle1);

            var lineBoxView = new BoxView();
            Grid.SetColumn(lineBoxView, 1);
            lineBoxView.HeightRequest = 10;
            lineBoxView.BackgroundColor = (Color)Resource("SecondaryTextColor");
            lineBoxView.HorizontalOptions = LayoutOptions.FillAndExpand;
            lineBoxView.VerticalOptions = LayoutOptions.CenterAndExpand;
            lineBoxView.Margin = new Thickness(-1, 0);
            circlesGrid.Children.Add(lineBoxView);

            var circle2 = new Button();
            Grid.SetColumn(circle2, 2);
            circle2.Text = "2";
            circle2.TextColor = (Color)Resource("PrimaryTextColor");
            circle2.HeightRequest = 40;
            circle2.WidthRequest = 40;
            circle2.CornerRadius = 100;
            circle2.BackgroundColor = (Color)Resource("SecondaryTextColor");
            circlesGrid.Children.Add(circle2);

            var lineBoxView1 = new BoxView();
            Grid.SetColumn(lineBoxView1, 3);
            lineBoxView1.HeightRequest = 10;
            lineBoxView1.BackgroundColor = (Color)Resource("SecondaryTextColor");
            lineBoxView1.HorizontalOptions = LayoutOptions.FillAndExpand;
            lineBoxView1.VerticalOptions = LayoutOptions.CenterAndExpand;
            lineBoxView1.Margin = new Thickness(-1, 0);
            circlesGrid.Children.Add(lineBoxView1);

            var circle3 = new Button();
            Grid.SetColumn(circle3, 4);
            circle3.Text = "3";
            circle3.TextColor = (Color)Resource("PrimaryTextColor");
            circle3.HeightRequest = 40;
            circle3.WidthRequest = 40;
            circle3.CornerRadius = 100;
            circle3.BackgroundColor = (Color)Resource("SecondaryTextColor");
            circlesGrid.Children.Add(circle3);
            firstRegisterPageGrid.Children.Add(circlesGrid);

            var separatorBoxView = new BoxView();
            Grid.SetRow(separatorBoxView, 2);
            separatorBoxView.HeightRequest = 1;
            separatorBoxView.HorizontalOptions = LayoutOptions.FillAndExpand;
            separatorBoxView.Margin = new Thickness(20, 0);
            separatorBoxView.BackgroundColor = (Color)Resource("PrimaryColor");
            firstRegisterPageGrid.Children.Add(separatorBoxView);

            var titleNouveauCompteLabel = new Label();
            Grid.SetRow(titleNouveauCompteLabel, 3);
            titleNouveauCompteLabel.FontFamily = (string)Resource("RobotoLight");
            titleNouveauCompteLabel.SetBinding(Label.TextProperty, Translate("EtapeCreationCompte01"));
            titleNouveauCompteLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            titleNouveauCompteLabel.HorizontalTextAlignment = TextAlignment.Center;
            titleNouveauCompteLabel.Padding = new Thickness(20, 10);
            titleNouveauCompteLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            titleNouveauCompteLabel.TextColor = (Color)Resource("SecondaryTextColor");
            titleNouveauCompteLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            firstRegisterPageGrid.Children.Add(titleNouveauCompteLabel);

            // Form
            var flexFirstRegisterPageLayout = new FlexLayout();
            Grid.SetRow(flexFirstRegisterPageLayout, 4);
            flexFirstRegisterPageLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            flexFirstRegisterPageLayout.Padding = new Thickness(10);
            flexFirstRegisterPageLayout.Direction = FlexDirection.Column;
            flexFirstRegisterPageLayout.JustifyContent = FlexJustify.SpaceEvenly;

            // Phone number
            var phoneStackLayout = new StackLayout();
            var phoneLabel = new Label();
            Grid.SetColumn(phoneLabel, 1);
            phoneLabel.FontFamily = (string)Resource("RobotoLight");
            phoneLabel.SetBinding(Label.TextProperty, Translate("Telephone"));
            phoneLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            phoneLabel.HorizontalTextAlignment = TextAlignment.Start;
            phoneLabel.Padding = new Thickness(10, 0, 0, 0);
            phoneLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            phoneLabel.TextColor = (Color)Resource("PrimaryColor");
            phoneLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            phoneStackLayout.Children.Add(phoneLabel);

            var phoneFrame = new Frame();
            phoneFrame.HasShadow = true;
            phoneFrame.Margin = new Thickness(0, 0, 0, 10);
            phoneFrame.Padding = new Thickness(10, 0);
            phoneFrame.MinimumHeightRequest = 45;
            phoneFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            phoneFrame.BorderColor = (Color)Resource("PrimaryColor");
            phoneFrame.CornerRadius = 40;

            var phoneGrid = new Grid();
            phoneGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            phoneGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var phoneIcon = new ImageButton();
            phoneIcon.BackgroundColor = (Color)Resource("PrimaryColor");
            phoneIcon.HeightRequest = 20;
            phoneIcon.Padding = new Thickness(8);
            phoneIcon.WidthRequest = 40;
            phoneIcon.IsEnabled = false;
            phoneIcon.Margin = new Thickness(-12, 0, 10, 0);
            phoneIcon.Source = "baseline_phone_white_24.png";
            phoneGrid.Children.Add(phoneIcon);

            var inputPhone = new Entry();
            Grid.SetColumn(inputPhone, 1);
            inputPhone.Keyboard = Keyboard.Numeric;
            inputPhone.FontFamily = (string)Resource("RobotoRegular");
            inputPhone.PlaceholderColor = (Color)Resource("SecondaryTextColor");
            inputPhone.HorizontalOptions = LayoutOptions.FillAndExpand;
            inputPhone.VerticalOptions = LayoutOptions.Center;
            inputPhone.FontSize = 16;
            inputPhone.SetBinding(VisualElement.IsEnabledProperty, "Edite");
            inputPhone.Placeholder = "6xxxxxxxx";
            inputPhone.SetBinding(Entry.TextProperty, "NewAccount.PhoneNumber");
            var phoneValidationBehavior = new CharactersValidationBehavior();
            phoneValidationBehavior.InvalidStyle = (Style)Resource("InvalidEntryStyle");
            phoneValidationBehavior.ValidStyle = (Style)Resource("ValidEntryStyle");
            phoneValidationBehavior.CharacterType = CharacterType.Any;
            phoneValidationBehavior.Flags = ValidationFlags.ValidateOnValueChanging;
            phoneValidationBehavior.MinimumCharacterCount = 9;
            phoneValidationBehavior.MaximumCharacterCount = 9;
            inputPhone.Behaviors.Add(phoneValidationBehavior);
            phoneGrid.Children.Add(inputPhone);
            phoneFrame.Content = phoneGrid;
            phoneStackLayout.Children.Add(phoneFrame);
            flexFirstRegisterPageLayout.Children.Add(phoneStackLayout);

            // Identity document type
            var identityStackLayout = new StackLayout();
            var identityLabel = new Label();
            Grid.SetColumn(identityLabel, 1);
            identityLabel.FontFamily = (string)Resource("RobotoLight");
            identityLabel.SetBinding(Label.TextProperty, Translate("TypePieceIdentite"));
            identityLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            identityLabel.HorizontalTextAlignment = TextAlignment.Start;
            identityLabel.Padding = new Thickness(10, 0, 0, 0);
            identityLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            identityLabel.TextColor = (Color)Resource("PrimaryColor");
            identityLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            identityStackLayout.Children.Add(identityLabel);

            var identityFrame = new Frame();
            identityFrame.HasShadow = true;
            identityFrame.Margin = new Thickness(0, 0, 0, 10);
            identityFrame.Padding = new Thickness(10, 0);
            identityFrame.MinimumHeightRequest = 40;
            identityFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            identityFrame.BorderColor = (Color)Resource("PrimaryColor");
            identityFrame.CornerRadius = 40;

            var identityGrid = new Grid();
            identityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            identityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var identityIcon = new ImageButton();
            identityIcon.BackgroundColor = (Color)Resource("PrimaryColor");
            identityIcon.HeightRequest = 20;
            identityIcon.Padding = new Thickness(8);
            identityIcon.WidthRequest = 40;
            identityIcon.IsEnabled = false;
            identityIcon.Margin = new Thickness(-12, 0, 10, 0);
            identityIcon.Source = "baseline_credit_card_white_24.png";
            identityGrid.Children.Add(identityIcon);

            Grid.SetColumn(IdentityType, 1);
            IdentityType.SetBinding(Picker.TitleProperty, Translate("TypePieceIdentite"));
            IdentityType.TextColor = Color.Black;
            IdentityType.TitleColor = Color.Gray;
            IdentityType.SetBinding(Picker.SelectedItemProperty, "NewApplicationUser.IdentityType");
            identityGrid.Children.Add(IdentityType);
            identityFrame.Content = identityGrid;
            identityStackLayout.Children.Add(identityFrame);
            flexFirstRegisterPageLayout.Children.Add(identityStackLayout);

            // Identity document number
            var numberStackLayout = new StackLayout();
            var numberLabel = new Label();
            Grid.SetColumn(numberLabel, 1);
            numberLabel.FontFamily = (string)Resource("RobotoLight");
            numberLabel.SetBinding(Label.TextProperty, Translate("NumeroCNI"));
            numberLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            numberLabel.HorizontalTextAlignment = TextAlignment.Start;
            numberLabel.Padding = new Thickness(10, 0, 0, 0);
            numberLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            numberLabel.TextColor = (Color)Resource("PrimaryColor");
            numberLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            numberStackLayout.Children.Add(numberLabel);

            var numberFrame = new Frame();
            numberFrame.HasShadow = true;
            numberFrame.Margin = new Thickness(0, 0, 0, 10);
            numberFrame.Padding = new Thickness(10, 0);
            numberFrame.MinimumHeightRequest = 40;
            numberFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
            numberFrame.BorderColor = (Color)Resource("PrimaryColor");
            numberFrame.CornerRadius = 40;

            var numberGrid = new Grid();
            numberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            numberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var numberIcon = new ImageButton();
            numberIcon.BackgroundColor = (Color)Resource("PrimaryColor");
            numberIcon.HeightRequest = 20;
            numberIcon.Padding = new Thickness(8);
            numberIcon.WidthRequest = 40;
            numberIcon.IsEnabled = false;
            numberIcon.Margin = new Thickness(-12, 0, 10, 0);
            numberIcon.Source = "baseline_credit_card_white_24.png";
            numberGrid.Children.Add(numberIcon);

            var inputNumber = new Entry();
            Grid.SetColumn(inputNumber, 1);
            inputNumber.Keyboard = Keyboard.Text;
            inputNumber.FontFamily = (string)Resource("RobotoRegular");
            inputNumber.SetBinding(VisualElement.IsEnabledProperty, "Edite");
            inputNumber.HorizontalOptions = LayoutOptions.FillAndExpand;
            inputNumber.VerticalOptions = LayoutOptions.Center;
            inputNumber.FontSize = 16;
            inputNumber.PlaceholderColor = (Color)Resource("SecondaryTextColor");
            inputNumber.Placeholder = "XXXXXXXXXX";
            inputNumber.SetBinding(Entry.TextProperty, "NewApplicationUser.IdentityNumber");
            var numberValidationBehavior = new CharactersValidationBehavior();
            numberValidationBehavior.InvalidStyle = (Style)Resource("InvalidEntryStyle");
            numberValidationBehavior.ValidStyle = (Style)Resource("ValidEntryStyle");
            numberValidationBehavior.CharacterType = CharacterType.Any;
            numberValidationBehavior.Flags = ValidationFlags.ValidateOnValueChanging;
            numberValidationBehavior.MinimumCharacterCount = 9;
            numberValidationBehavior.MaximumCharacterCount = 20;
            inputNumber.Behaviors.Add(numberValidationBehavior);
            numberGrid.Children.Add(inputNumber);
            numberFrame.Content = numberGrid;
            numberStackLayout.Children.Add(numberFrame);
            flexFirstRegisterPageLayout.Children.Add(numberStackLayout);
            firstRegisterPageGrid.Children.Add(flexFirstRegisterPageLayout);

            // Continue button
            var bottomRegisterPage1Frame = new Frame();
            Grid.SetRow(bottomRegisterPage1Frame, 5);
            bottomRegisterPage1Frame.HasShadow = true;
            bottomRegisterPage1Frame.Margin = new Thickness(10, 10);
            bottomRegisterPage1Frame.Padding = new Thickness(0);
            bottomRegisterPage1Frame.HeightRequest = 40;
            bottomRegisterPage1Frame.BorderColor = (Color)Resource("PrimaryColor");
            bottomRegisterPage1Frame.VerticalOptions = LayoutOptions.End;
            bottomRegisterPage1Frame.HorizontalOptions = LayoutOptions.FillAndExpand;
            bottomRegisterPage1Frame.CornerRadius = 40;

            var bottomRegisterPageGrid = new Grid();
            bottomRegisterPageGrid.BackgroundColor = (Color)Resource("PrimaryTextColor");
            bottomRegisterPageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            bottomRegisterPageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var bottomRegisterPage1Button = new Button();
            Grid.SetColumn(bottomRegisterPage1Button, 0);
            bottomRegisterPage1Button.SetBinding(Button.TextProperty, Translate("Continuer"));
            bottomRegisterPage1Button.CornerRadius = 40;
            bottomRegisterPage1Button.TextTransform = TextTransform.None;
            bottomRegisterPage1Button.BorderColor = (Color)Resource("PrimaryColor");
            bottomRegisterPage1Button.CharacterSpacing = 1.4;
            bottomRegisterPage1Button.BackgroundColor = Color.White;
            bottomRegisterPage1Button.TextColor = (Color)Resource("PrimaryColor");
            Grid.SetColumnSpan(bottomRegisterPage1Button, 2);
            bottomRegisterPage1Button.FontFamily = (string)Resource("RobotoRegular");
            bottomRegisterPage1Button.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button));
            bottomRegisterPage1Button.Padding = new Thickness(0);
            bottomRegisterPage1Button.VerticalOptions = LayoutOptions.End;
            bottomRegisterPage1Button.HorizontalOptions = LayoutOptions.FillAndExpand;
            bottomRegisterPage1Button.SetBinding(Button.CommandProperty, "NextAccountCommand");
            bottomRegisterPageGrid.Children.Add(bottomRegisterPage1Button);

            var arrowRightImage = new Image();
            Grid.SetColumn(arrowRightImage, 1);
            arrowRightImage.HeightRequest = 35;
            arrowRightImage.WidthRequest = 35;
            arrowRightImage.Margin = new Thickness(0, 0, 0, 0);
            arrowRightImage.HorizontalOptions = LayoutOptions.Start;
            arrowRightImage.Source = "baseline_keyboard_arrow_right_white_24.png";
            arrowRightImage.BackgroundColor = (Color)Resource("PrimaryColor");
            bottomRegisterPageGrid.Children.Add(arrowRightImage);
            bottomRegisterPage1Frame.Content = bottomRegisterPageGrid;
            firstRegisterPageGrid.Children.Add(bottomRegisterPage1Frame);

            registerPage1Grid.Children.Add(firstRegisterPageGrid);

            // Busy overlay
            var rootGrid = new Grid();
            rootGrid.Children.Add(registerPage1Grid);

            var loadingStackLayout = new StackLayout();
            loadingStackLayout.SetBinding(VisualElement.IsVisibleProperty, "CanExecute");
            loadingStackLayout.Style = (Style)Resource("StyleStackLayoutForActivityIndicator");

            var loadingCircle = new ActivityIndicator();
            loadingCircle.SetBinding(ActivityIndicator.IsRunningProperty, "CanExecute");
            loadingCircle.SetBinding(VisualElement.IsVisibleProperty, "CanExecute");
            loadingCircle.Style = (Style)Resource("ActivityIndicatorStyle");
            loadingStackLayout.Children.Add(loadingCircle);
            rootGrid.Children.Add(loadingStackLayout);

            this.Content = rootGrid;
        }
    }
}
