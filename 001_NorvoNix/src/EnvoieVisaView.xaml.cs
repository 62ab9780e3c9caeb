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
        public EnvoieVisaView(string traceId, decimal montant, string devise, string benefEmail, int benefTelephone, string benefPrenom, string benefNom, string benefPays, DateTime? benefDateNaissance, string benefVillePays)
        {
            InitializeComponent();
            RecuStatusLabel.Text = $"STATUS : {GetStatut(traceId)}";
            TraceIdLabel.Text = $"ID DE DEMANDE : {traceId}";
            // The currency code XOF is displayed as FCFA; any other code is shown as passed.
            MontantLabel.Text = $"MONTANT : {montant} {((devise == "XOF") ? "FCFA" : devise)}";
            BenefLabel.Text = $"BENEFICAIRE : {benefPrenom} {benefNom}";
            BenefPaysLabel.Text = $"PAYS DE RESIDENCE : {benefPays}";
            // A null birth date shows as empty. Otherwise it uses the current culture's short date
            // pattern.
            BenefDateNaissanceLabel.Text = $"DATE DE NAISSANCE : {((benefDateNaissance == null) ? "" : Convert.ToDateTime(benefDateNaissance).ToString("d"))}";
            BenefVillePaysLabel.Text = $"DELIVRE A : {benefVillePays}";
            BenefTelephoneLabel.Text = $"TELEPHONE : +{benefTelephone}";
            BenefEmailLabel.Text = $"EMAIL : {benefEmail}";

            if (Device.RuntimePlatform == Device.iOS)
            {
                TraceIdCopyBtn.Source = "Copy.png";
            }

            DependencyService.Get<ISaveImage>().SaveImageAsync(IndicatorViewAccountLayout, "NorvoNix_Envoie_visa");
            // On Android the width comes from pixels divided by density, so 1080 px at density 3
            // gives 360 - 35 = 325. Other platforms use the main page width minus 55.
            ImageStack.WidthRequest = Convert.ToDouble(((Device.RuntimePlatform == Device.Android) ? (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) : App.Current.MainPage.Width) - ((Device.RuntimePlatform == Device.Android) ? 35 : 55));
            // The refusal section shows only when the key maps to "Echec", which uppercases to
            // "ECHEC". Only the raw key "ECHEC" produces that; "EXECUTEE_ECHEC" maps to "Echec de
            // l'envoi" and leaves the section hidden.
            RefusLayout.IsVisible = GetStatut(traceId).ToUpper() == "ECHEC";
            MessageCopyTraceIdFrame.WidthRequest = Convert.ToDouble(((Device.RuntimePlatform == Device.Android) ? (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) : App.Current.MainPage.Width) - 50);
            // The indicator shows 3 pages normally and 2 when the refusal section is visible.
            if (!RefusLayout.IsVisible)
            {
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
                    // This keeps the text after the last colon of the label, so "ID DE DEMANDE :
                    // AB12" copies "AB12".
                    await Clipboard.SetTextAsync(TraceIdLabel.Text.Split(':').Last().Trim());
                    MessageCopyTraceIdAnim.Begin();
                });
            }
            catch (Exception)
            {
            }
        }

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
                // Unknown keys have each "PAYEE" substring replaced, so "X_PAYEE" becomes "X_En
                // attente de paiement". Keys without it are shown unchanged.
                return key.Replace("PAYEE", "En attente de paiement");
            }
            // A null or empty key gives an empty status.
            return "";
        }

        private void MoneyConfirmationSocial_PropertyChanged(object sender, EventArgs e)
        {
            // The Android offset is 30 and the other platforms use 60.
            RecuLayout.TranslationY = ((Device.RuntimePlatform == Device.Android) ? 30 : 60);
        }

        private void MoneyConfirmationSocial_PropertyChanged_1(object sender, EventArgs e)
        {
            RecuLayout.TranslationY = 0.0;
            RecuLayout.AnchorY = 0.0;
            AbsoluteLayout.SetLayoutBounds(RecuLayout, new Rectangle(0.5, 0.5, -1.0, -1.0));
        }

        private void RetourBtn_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(delegate
            {
                // This replaces the whole main page, so the current navigation stack is discarded
                // rather than popped.
                Application.Current.MainPage = new NorvoNixMasterDetailPage();
            });
        }
    }
}
