/*
 * Builds screens that the menus do not reach, places them on the running app from its main thread,
 * and reads what the head prints. OnMain posts the action and then sends an empty line so that
 * Screen holds the result. Recu builds a card transfer receipt with fixed recipient data and a
 * given status. xUnit disposes the class after each test, so Dispose resets the cultures that the
 * language popup changes.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace NorvoNix.Tests
{
    // Screens nothing navigates to, created on the running app's main thread as a caller would.
    public class ScreenTests : IDisposable
    {
        // Posts the action to the app's main thread; the empty line lets the screen run it and show the result.
        static string OnMain(Phone p, Action action)
        {
            Device.BeginInvokeOnMainThread(action);
            return p.Send("");
        }

        static EnvoieVisaView Recu(string statut) =>
            new EnvoieVisaView(statut, 5000m, "XOF", "awa@mail.cm", 699000001, "Awa", "Nkodo", "Cameroun", null, "Douala");

        // The popup sets these for every later test; they start unset.
        public void Dispose()
        {
            CultureInfo.DefaultThreadCurrentCulture = null;
            Resources.AppResource.Culture = null;
        }

        [Fact]
        public void LanguagePopUpSetsTheCultureAndReturnsTheChoice()
        {
            using var p = new Phone();
            LanguagePopUpViewModel.EnumOutputType? choice = null;
            // The async lambda runs on the main thread, and choice is set only when the popup
            // closes after a tap.
            Action open = async () =>
            {
                var popup = new LanguagePopUpPage();
                await PopupNavigation.Instance.PushAsync(popup);
                choice = (await popup.PopupClosedTask).Item1;
            };
            OnMain(p, open);
            p.Has("popup LanguagePopUpPage");
            p.Has("Choisissez votre langue");
            p.Tap("[Anglais]");
            // Closing the popup shows the login page again, returns English and sets the UI
            // culture to en-US.
            p.Has("--- LoginPage");
            Assert.Equal(LanguagePopUpViewModel.EnumOutputType.English, choice);
            Assert.Equal("en-US", CultureInfo.DefaultThreadCurrentUICulture.Name);
            // The popup is opened a second time to check that French sets fr-FR.
            OnMain(p, open);
            p.Tap("[Français]");
            Assert.Equal(LanguagePopUpViewModel.EnumOutputType.French, choice);
            Assert.Equal("fr-FR", CultureInfo.DefaultThreadCurrentUICulture.Name);
        }

        [Fact]
        public void CardTransferFormShowsAccountsAndSaysComingSoon()
        {
            using var p = new Phone();
            p.SignIn();
            // The HomePage wraps an empty card form, with the first account already chosen.
            OnMain(p, () => Application.Current.MainPage = new HomePage(new EnvoieVisaView()));
            p.Has("(item *) Jean Mbarga Compte courant 100010000000000011 250000 XAF");
            p.Has("{Numéro de carte: }");
            p.Has("{Montant: }");
            p.Has("{Motif: }");
            // Both buttons open the same notice popup, and the form is shown again after OK.
            foreach (var button in new[] { "[Continuer]", "[Choisir un compte]" })
            {
                p.Tap(button);
                p.Has("popup DynamicPopUpPage");
                p.Has("Coming soon functionality");
                p.Tap("[OK]");
                p.Has("{Numéro de carte: }");
            }
        }

        [Fact]
        public void CardTransferReceiptShowsTheRequestAndGoesBackHome()
        {
            using var p = new Phone();
            OnMain(p, () => Application.Current.MainPage = new HomePage(Recu("ECHEC")));
            // Building the receipt saves an image; ECHEC is shown as "Echec" with the refusal
            // part, and the phone number is printed with a leading "+".
            p.Has("SAVED IMAGE NorvoNix_Envoie_visa");
            p.Has("STATUS : Echec");
            p.Has("MONTANT : 5000 FCFA");
            p.Has("BENEFICAIRE : Awa Nkodo");
            p.Has("TELEPHONE : +699000001");
            p.Has("DEMANDE REFUSEE");
            // The copy image puts the raw status on the clipboard, which the head prints as
            // "CLIPBOARD ECHEC".
            p.Tap("[img:Copy.png]");
            p.Has("CLIPBOARD ECHEC");
            p.Tap("[RETOUR]");
            p.Has("--- HomePage ---");
            Assert.DoesNotContain("STATUS", p.Screen);
        }

        [Fact]
        public void ReceiptStatusTextFollowsGetStatut()
        {
            using var p = new Phone();
            // Twelve receipts are stacked in key order. "AUTRE" is shown as it is and null as
            // empty, and "X_PAYEE" keeps its prefix around the mapped text, matching the expected
            // list position by position.
            var keys = new[] { "PAYEE", "ECHEC", "PAYEE_CONFIRMEE", "PAYEE_EN_ATTENTE", "EN_FINANCEMENT", "EXECUTEE_CONFIRMEE",
                "EXECUTEE_EN_TRAITEMENT", "EXECUTEE_ECHEC", "PAYEE_REMBOURSEE", "X_PAYEE", "AUTRE", null };
            OnMain(p, () =>
            {
                var all = new StackLayout();
                foreach (var k in keys)
                    all.Children.Add(Recu(k));
                Application.Current.MainPage = new ContentPage { Content = all };
            });
            Assert.Equal(new[] { "En attente de paiement", "Echec", "Opération payée", "En attente de financement", "En cours de financement",
                "Envoi réussi", "En cours d'envoi", "Echec de l'envoi", "Remboursée", "X_En attente de paiement", "AUTRE", "" },
                Regex.Matches(p.Screen, "STATUS : (.*)").Select(m => m.Groups[1].Value));
            // Only the raw ECHEC shows the refusal part.
            Assert.Single(Regex.Matches(p.Screen, "DEMANDE REFUSEE"));
        }

        [Fact]
        public void PlaceholderViewsBuildAndShowTheirText()
        {
            using var p = new Phone();
            // All three placeholder views are built on one page, and each prints "No content
            // found" with its name.
            OnMain(p, () => Application.Current.MainPage = new ContentPage
            {
                Content = new StackLayout { Children = { new VersementViaVisaView(), new EnvoieAutreBanqueView(), new HistoriqueMobileView() } }
            });
            p.Has("No content found Versement via visa");
            p.Has("No content found Autre  banque");
            p.Has("No content found Historique mobile");
        }
    }
}
