/*
 * Shows either an account carousel or a transfer receipt, depending on which constructor builds
 * it. The parameterless constructor sets a view model as binding context and gives the carousel an
 * item template built in code. The parameterized constructor hides the form and fills the receipt
 * labels, mapping the status key through GetStatut. It also saves a snapshot of the receipt area
 * and sizes elements from the display width. Event handlers copy the trace ID, shift or recentre
 * the receipt, and return to the home page.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvoieVisaView : ContentView
    {
        public EnvoieVisaView ()
        {
            // InitializeComponent must run first because it assigns the XAML-named fields such as
            // AccountCarousel.
            InitializeComponent ();
            BindingContext = new EnvoieVisaViewModel();
            AccountCarousel.ItemTemplate = CreateAccountTemplate ();
        }

        private DataTemplate CreateAccountTemplate ()
        {
            // The carousel calls the factory for each item view it creates and gives that view the
            // item as binding context, so the string paths below resolve against each account
            // object.
            return new DataTemplate (CreateAccountItemView);
        }

        private View CreateAccountItemView ()
        {
            var accountName = CreateLabel ("RobotoRegular", NamedSize.Caption, 1.1);
            accountName.SetBinding (Label.TextProperty, "AccountName");

            var accountType = CreateLabel ("RobotoRegular", NamedSize.Caption, 1.1);
            accountType.SetBinding (Label.TextProperty, "AccountType.Libelle");

            var accountNumber = CreateLabel ("RobotoBold", NamedSize.Small, 1.1);
            accountNumber.SetBinding (Label.TextProperty, "AccountNumber");

            var balance = CreateLabel ("RobotoBold", NamedSize.Small, 1.1);
            balance.SetBinding (Label.TextProperty, "Balance");

            // The currency label is fixed text rather than bound, and it uses wider character
            // spacing than the other labels.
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

        /// <summary>
        /// Every label shares one colour and stays on a single line, cut with an ellipsis at the
        /// end when too long.
        /// </summary>
        private Label CreateLabel (string fontKey, NamedSize size, double characterSpacing)
        {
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
        /// The view's own resources are checked first, then the application's. If the key is
        /// missing from both, the application indexer throws, and a value of the wrong type makes
        /// the cast throw.
        /// </summary>
        private T GetResource<T> (string key)
        {
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Receipt mode: each argument is written into a label on the receipt.
        /// </summary>
        public EnvoieVisaView(string traceId, decimal montant, string devise, string benefEmail, int benefTelephone, string benefPrenom, string benefNom, string benefPays, DateTime? benefDateNaissance, string benefVillePays)
        {
            InitializeComponent();
            // One layout serves both constructors: the receipt replaces the form.
            FormLayout.IsVisible = false;
            RecuLayout.IsVisible = true;
            RecuStatusLabel.Text = $"STATUS : {GetStatut(traceId)}";
            TraceIdLabel.Text = $"ID DE DEMANDE : {traceId}";
            // "XOF" is shown as "FCFA", for example "MONTANT : 1500 FCFA"; any other currency code
            // appears unchanged.
            MontantLabel.Text = $"MONTANT : {montant} {((devise == "XOF") ? "FCFA" : devise)}";
            BenefLabel.Text = $"BENEFICAIRE : {benefPrenom} {benefNom}";
            BenefPaysLabel.Text = $"PAYS DE RESIDENCE : {benefPays}";
            // A null date leaves nothing after the colon; "d" is the short date pattern of the
            // current culture.
            BenefDateNaissanceLabel.Text = $"DATE DE NAISSANCE : {((benefDateNaissance == null) ? "" : benefDateNaissance.Value.ToString("d"))}";
            BenefVillePaysLabel.Text = $"DELIVRE A : {benefVillePays}";
            // The number gets a "+" prefix, so 221 is shown as "+221".
            BenefTelephoneLabel.Text = $"TELEPHONE : +{benefTelephone}";
            BenefEmailLabel.Text = $"EMAIL : {benefEmail}";

            if (Device.RuntimePlatform == Device.iOS)
            {
                TraceIdCopyBtn.Source = "Copy.png";
            }

            // The platform service is started here, and the constructor continues without waiting
            // for it to finish.
            DependencyService.Get<ISaveImage>().SaveImageAsync(IndicatorViewAccountLayout, "NorvoNix_Envoie_visa");
            // Width is in device-independent units. On Android the pixel width is divided by
            // density, so 1080 / 3 = 360, minus 35 gives 325. Elsewhere the main page width minus
            // 55 is used.
            ImageStack.WidthRequest = ((Device.RuntimePlatform == Device.Android) ? (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) : App.Current.MainPage.Width) - ((Device.RuntimePlatform == Device.Android) ? 35 : 55);
            // This is true only for the key "ECHEC", which maps to "Echec". "EXECUTEE_ECHEC" gives
            // "Echec de l'envoi" and leaves it hidden.
            RefusLayout.IsVisible = GetStatut(traceId).ToUpper() == "ECHEC";
            MessageCopyTraceIdFrame.WidthRequest = ((Device.RuntimePlatform == Device.Android) ? (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) : App.Current.MainPage.Width) - 50;
            if (!RefusLayout.IsVisible)
            {
                // With the refusal layout hidden the indicator shows three positions, and with it
                // visible, two.
                indicatorViewAccount.Count = 3;
            }
            else
            {
                indicatorViewAccount.Count = 2;
            }
        }

        private void TraceIdCopyBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                Device.BeginInvokeOnMainThread(async delegate {
                    // Only the text after the last colon is copied, trimmed. "ID DE DEMANDE : abc"
                    // copies "abc", and an ID that itself contains a colon loses everything up to
                    // its last colon.
                    await Clipboard.SetTextAsync(TraceIdLabel.Text.Split(':').Last().Trim());
                    MessageCopyTraceIdAnim.Begin();
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Keys are matched exactly and case-sensitively, in order. An empty or null key gives "".
        /// </summary>
        private string GetStatut(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (key == "PAYEE")
                {
                    return "En attente de paiement";
                }
                if (key == "ECHEC")
                {
                    return "Echec";
                }
                if (key == "PAYEE_CONFIRMEE")
                {
                    return "Opération payée";
                }
                if (key == "PAYEE_EN_ATTENTE")
                {
                    return "En attente de financement";
                }
                if (key == "EN_FINANCEMENT")
                {
                    return "En cours de financement";
                }
                if (key == "EXECUTEE_CONFIRMEE")
                {
                    return "Envoi réussi";
                }
                if (key == "EXECUTEE_EN_TRAITEMENT")
                {
                    return "En cours d'envoi";
                }
                if (key == "EXECUTEE_ECHEC")
                {
                    return "Echec de l'envoi";
                }
                if (key == "PAYEE_REMBOURSEE")
                {
                    return "Remboursée";
                }
                // Unknown keys have every "PAYEE" replaced, so "PAYEE_PARTIEL" becomes "En attente
                // de paiement_PARTIEL". Keys without "PAYEE" come back unchanged.
                return key.Replace("PAYEE", "En attente de paiement");
            }
            return "";
        }

        private void MoneyConfirmationSocial_PropertyChanged(object sender, EventArgs e)
        {
            // Pushes the receipt down by 30 units on Android and 60 on other platforms.
            RecuLayout.TranslationY = ((Device.RuntimePlatform == Device.Android) ? 30 : 60);
        }

        private void MoneyConfirmationSocial_PropertyChanged_1(object sender, EventArgs e)
        {
            RecuLayout.TranslationY = 0.0;
            RecuLayout.AnchorY = 0.0;
            // Clears the offset and anchor, then places the receipt at position 0.5, 0.5; the -1
            // width and height let it take its requested size.
            AbsoluteLayout.SetLayoutBounds(RecuLayout, new Rectangle(0.5, 0.5, -1.0, -1.0));
        }

        private void RetourBtn_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(delegate
            {
                // The whole main page is replaced, so this view is dropped. The change is posted
                // to the main thread.
                Application.Current.MainPage = new HomePage();
            });
        }
    }
}
