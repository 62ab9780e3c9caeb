/*
 * End-to-end tests of the signed-in area. Each test opens a Phone, usually signs in, then taps and
 * types against the numbered text screen. It checks both what the screen shows and what the bank
 * server holds in p.Bank. The helpers find lines by their text: Menu reaches an item through the
 * side menu, Title reads the header, Fill types into entries and Popup checks and closes a message
 * popup. Setting Session.Token to "expired" makes server calls fail; a test restores the saved
 * token only where later steps must succeed again.
 */
using System;
using System.Globalization;
using System.Linq;
using NorvoNix.BankServer;
using Xamarin.CommunityToolkit.Helpers;
using Xunit;

namespace NorvoNix.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// N11 is an account the signed-in customer already lists. N33 is a current account the
        /// bank holds for them, but it appears only once a test attaches it or adds it to p.Bank.
        /// </summary>
        const string N11 = "100010000000000011", N33 = "100010000000000033";

        static void Menu(Phone p, string group, string item)
        {
            // Groups open and close on a tap, so the group is tapped only when its item is not on
            // screen yet; tapping an open group would hide the item again.
            p.Tap("[img:menu.png]");
            if (!p.Screen.Contains("(tap) " + item))
                p.Tap("(tap) " + group);
            p.Tap("(tap) " + item);
        }

        // The header's title: the line before the language button.
        static string Title(Phone p)
        {
            var l = p.Screen.Split('\n');
            // Split(". ", 2) drops the line number, so "3. Accueil" gives "Accueil". With no
            // language button, FindIndex gives -1 and the index -2 throws.
            return l[Array.FindIndex(l, x => x.Contains("baseline_language")) - 1].Split(". ", 2)[1];
        }

        // Types into the entries whose placeholder starts so, in screen order.
        static void Fill(Phone p, string placeholder, params string[] values)
        {
            // Line numbers are read once before any typing, which holds only while typing adds or
            // removes no line. With "@Zerty1", the old, new and confirm entries get the values one
            // by one, e.g. "4 <old>", then the next two numbers. More values than entries throws.
            var n = p.Screen.Split('\n').Where(l => l.Contains("{" + placeholder)).Select(l => l.Split('.')[0]).ToList();
            for (int i = 0; i < values.Length; i++)
                p.Send(n[i] + " " + values[i]);
        }

        static void Popup(Phone p, string text)
        {
            // Checks that a DynamicPopUpPage popup is on top with the text, then taps OK so the
            // page beneath is back for the next step.
            p.Has("--- popup DynamicPopUpPage ---");
            p.Has(text);
            p.Tap("[OK]");
        }

        [Fact]
        public void MenuShowsEachViewWithItsTitleAndLogoutClearsSession()
        {
            using var p = new Phone();
            p.SignIn();
            Assert.Equal("Accueil", Title(p));
            // The menu opens on the home page; the arrow button closes it, after which none of its
            // groups may be on the screen.
            p.Tap("[img:menu.png]");
            p.Has("(tap) À PROPOS");
            p.Tap("[img:baseline_keyboard_arrow_up_white_24.png]");
            Assert.DoesNotContain("À PROPOS", p.Screen);
            // Each row gives a menu group, an item and a text only that view shows. After each
            // choice the header must read the item's label and the menu must have closed.
            foreach (var (group, item, seen) in new[] {
                ("ENVOYER DE L'ARGENT", "Mobile Money", "(item) Orange Money"), ("VERSEMENT BANCAIRE", "Depuis Mobile Money", "{Montant"),
                ("VIREMENT", "Compte bancaire", "[Continuer]"), ("PAIEMENT", "Achat de crédit", "(item) Nexttel"),
                ("CONSULTATION", "Historique", "Salaire"), ("CONSULTATION", "Mes comptes", "Compte N°:"),
                ("MON COMPTE", "Changer le mot de passe", "Ancien mot de passe"), ("MON COMPTE", "Changer le code PIN", "Ancien code PIN"),
                ("MON COMPTE", "Ajouter un compte bancaire", "Compte N°:"), ("À PROPOS", "Aide", "SERVICE CLIENT"), ("À PROPOS", "Contacts", "AGENCE CENTRALE") })
            {
                Menu(p, group, item);
                Assert.Equal(item, Title(p));
                p.Has(seen);
                Assert.DoesNotContain("(tap) " + group, p.Screen);
                if (item == "Aide")
                {
                    // The help view's phone line must start a call to its number, echoed as a CALL
                    // line.
                    p.Tap("(tap) Tél");
                    p.Has("CALL 555012345");
                }
            }
            p.Tap("[img:menu.png]");
            // Logging out returns to the login page and must clear both session values.
            p.Tap("[img:baseline_logout_white_24.png]");
            p.Has("--- LoginPage ---");
            Assert.Null(Session.Token);
            Assert.Null(Session.UserId);
        }

        [Fact]
        public void LanguageSheetChangesTextsAndMenuOnLoginAndHome()
        {
            using var p = new Phone();
            // This starts on the login page, where the language button begins with the current
            // culture, invariant here. Dismissing the sheet keeps it. After Anglais the texts turn
            // English, the button reads English and the sheet offers French.
            p.Tap("[Invariant");
            p.Tap("(outside)");
            p.Has("[Se connecter]");
            Assert.Equal(CultureInfo.InvariantCulture, LocalizationResourceManager.Current.CurrentCulture);
            p.Tap("[Invariant");
            p.Tap("[Anglais]");
            p.Has("[Sign in]");
            p.Tap("[English]");
            p.Tap("[French]");
            p.Has("[Se connecter]");
            p.SignIn();
            // On the home page the header's language button opens the same sheet. Dismissing it
            // leaves French, Anglais turns the title and the history texts English, and System
            // language returns to the device culture.
            p.Tap("[img:baseline_language_white_24.png]");
            p.Tap("(outside)");
            Assert.Equal("fr", LocalizationResourceManager.Current.CurrentCulture.Name);
            p.Tap("[img:baseline_language_white_24.png]");
            p.Tap("[Anglais]");
            Assert.Equal("Home", Title(p));
            Menu(p, "CONSULTATION", "History");
            p.Has("Amount");
            p.Tap("[img:baseline_language_white_24.png]");
            p.Tap("[System language]");
            Assert.Equal(CultureInfo.CurrentCulture, LocalizationResourceManager.Current.CurrentCulture);
        }

        [Fact]
        public void AccountsShowHideMoreInfoFailureAndEmpty()
        {
            using var p = new Phone();
            p.SignIn();
            // The account card shows holder, label and account type, but not the number until its
            // eye button is tapped.
            p.Has("(tap) Jean Mbarga Compte N°: XAF Compte epargne");
            Assert.DoesNotContain(N11, p.Screen);
            p.Tap("[img:baseline_visibility_off_white_24.xml]");
            p.Has("{: " + N11 + "}");
            // The number's eye button now shows baseline_visibility, so this tap reaches the
            // balance's button, which still shows visibility_off.
            p.Tap("[img:baseline_visibility_off_white_24.xml]");
            p.Has("{: 250000}");
            p.Tap("[img:baseline_visibility_white_24.xml]");
            Assert.DoesNotContain(N11, p.Screen);
            // Tapping the card only shows a Coming soon message.
            p.Tap("(tap) Jean Mbarga");
            Popup(p, "Coming soon");
            var token = Session.Token;
            // An expired token makes the accounts load fail with its message; with the token back,
            // Réessayer reloads the list.
            Session.Token = "expired";
            Menu(p, "CONSULTATION", "Mes comptes");
            p.Has("Échec de la récupération du contenu.");
            Session.Token = token;
            p.Tap("[Réessayer]");
            p.Has("Compte epargne");
            // With no account left on the server, the list shows its empty text.
            p.Bank.Customers[0].Accounts.Clear();
            Menu(p, "CONSULTATION", "Mes comptes");
            p.Has("Aucun contenu.");
        }

        [Fact]
        public void AttachAccountWalksBothStepsAndListsIt()
        {
            using var p = new Phone();
            p.SignIn();
            // AddIcon opens the attach form with a type picker: 1 is Compte courant, 2 Compte
            // epargne.
            p.Tap("[img:AddIcon.png]");
            p.Has("1) Compte courant 2) Compte epargne");
            p.Tap("[img:baseline_add_white_24.png]");
            p.Has("Compte N°:");
            p.Tap("[img:AddIcon.png]");
            // The checks come in this order: empty fields are refused on the phone and an unknown
            // number (99) by the server. N33 then leads to the OTP step, where an empty or wrong
            // code is refused too.
            p.Tap("[Rattacher]");
            Popup(p, "Veuillez remplir tous les champs.");
            p.Type("Type de", "1");
            p.Type("xxxx", "100010000000000099");
            p.Tap("[Rattacher]");
            Popup(p, "No account of this type and number for this customer");
            p.Type("xxxx", N33);
            p.Tap("[Rattacher]");
            p.Has("Confirmation du compte");
            p.Tap("[Terminer]");
            Popup(p, "Veuillez remplir tous les champs.");
            p.Type("xxxx", "000000");
            p.Tap("[Terminer]");
            Popup(p, "Invalid or expired OTP");
            // The form is begun again, and the code typed is the last OTP the bank sent to this
            // phone, so it belongs to this new request.
            p.Tap("[img:baseline_add_white_24.png]");
            p.Type("Type de", "1");
            p.Type("xxxx", N33);
            p.Tap("[Rattacher]");
            p.Type("xxxx", p.Bank.LastOtp(Phone.Tel));
            p.Tap("[Terminer]");
            Popup(p, "Le compte a été rattaché.");
            // The account is stored on the server, and its number shows on the home card.
            Assert.Contains(N33, p.Bank.Customers[0].Accounts);
            p.Tap("[img:baseline_visibility_off_white_24.xml]");
            p.Has("{: " + N33 + "}");
        }

        [Fact]
        public void HistoryFollowsTheSelectedAccountWithEmptyAndFailureTexts()
        {
            using var p = new Phone();
            p.SignIn();
            // A second current account on the server gives the history three account items. The
            // first, N11, is selected at start and its movements show.
            p.Bank.Customers[0].Accounts.Add(N33);
            Menu(p, "CONSULTATION", "Historique");
            p.Has("(item *) Jean Mbarga Compte courant " + N11);
            p.Has("Salaire");
            p.Tap("(item) Jean Mbarga Compte epargne");
            p.Has("Virement epargne");
            Assert.DoesNotContain("Salaire", p.Screen);
            p.Tap("(item) Jean Mbarga Compte courant " + N33);
            p.Has("Aucun contenu.");
            p.Bank.History[N33] = new() { new Mouvement { Libelle = "Remise cheque", DateMouvement = DateTime.Now, Montant = 5000, Sens = "C" } };
            // The view has two pull-to-refresh lines with the same text. The last one reloads the
            // movements, so it is sent by its number.
            p.Send(p.Screen.Split('\n').Last(l => l.Contains("(pull to refresh)")).Split('.')[0]);
            p.Has("Remise cheque");
            Session.Token = "expired";
            p.Tap("(item) Jean Mbarga Compte epargne");
            p.Has("L'appel au serveur a échoué.");
            // The accounts reload fails too: both messages show.
            p.Tap("(pull to refresh)");
            // The text splits into three parts when the message shows twice: 3 - 1 = 2.
            Assert.Equal(2, p.Screen.Split("L'appel au serveur a échoué.").Length - 1);
        }

        [Fact]
        public void PasswordChecksThenSignInTakesTheNewOne()
        {
            using var p = new Phone();
            p.SignIn();
            Menu(p, "MON COMPTE", "Changer le mot de passe");
            // The checks come in this order: empty fields, a confirm that differs, then a password
            // the rules refuse ("qwerty"), each with its own popup.
            p.Tap("[Terminer]");
            Popup(p, "Veuillez remplir tous les champs.");
            Fill(p, "@Zerty1", Phone.Pass, "Qwerty@2", "Qwerty@3");
            p.Tap("[Terminer]");
            Popup(p, "ne correspondent pas");
            Fill(p, "@Zerty1", Phone.Pass, "qwerty", "qwerty");
            p.Tap("[Terminer]");
            Popup(p, "au moins 6 caractères");
            Fill(p, "@Zerty1", Phone.Pass, "Qwerty@2", "Qwerty@2");
            // The eye button shows the old password entry in clear, so its text can be checked.
            p.Tap("[img:baseline_visibility_off_white_24.png]");
            p.Has("{@Zerty1: " + Phone.Pass + "}");
            p.Tap("[Terminer]");
            Popup(p, "Votre mot de passe a été modifié.");
            // The server now refuses the former password. After logout, only the new password
            // signs in.
            Fill(p, "@Zerty1", Phone.Pass, "Qwerty@4", "Qwerty@4");
            p.Tap("[Terminer]");
            Popup(p, "Incorrect old password");
            p.Tap("[img:menu.png]");
            p.Tap("[img:baseline_logout_white_24.png]");
            p.Type("Téléphone", Phone.Tel);
            p.Type("Mot de passe", Phone.Pass);
            p.Tap("[Se connecter]");
            Popup(p, "Incorrect phone number or password");
            p.Type("Mot de passe", "Qwerty@2");
            p.Tap("[Se connecter]");
            p.Has("Compte N°:");
        }

        [Fact]
        public void PinChecksThenTheServerTakesTheNewOne()
        {
            using var p = new Phone();
            p.SignIn();
            Menu(p, "MON COMPTE", "Changer le code PIN");
            p.Tap("[Terminer]");
            Popup(p, "Veuillez remplir tous les champs.");
            // The PIN gets the same checks: empty fields and a differing confirm are refused. A
            // good change is stored on the server as the customer's PIN, after which the former
            // PIN is refused.
            Fill(p, "1234", Phone.Pin, "4321", "4322");
            p.Tap("[Terminer]");
            Popup(p, "ne correspondent pas");
            Fill(p, "1234", Phone.Pin, "4321", "4321");
            p.Tap("[img:baseline_visibility_off_white_24.png]");
            p.Has("{1234: " + Phone.Pin + "}");
            p.Tap("[Terminer]");
            Popup(p, "Votre code PIN a été modifié.");
            Assert.Equal("4321", p.Bank.Customers[0].Pin);
            Fill(p, "1234", Phone.Pin, "5555", "5555");
            p.Tap("[Terminer]");
            Popup(p, "Incorrect old PIN");
        }
    }
}
