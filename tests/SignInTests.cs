/*
 * Drives the login page, the add-terminal flow, the forgotten password link, the other pages and
 * account registration through a Phone. Each test checks the messages shown, the Session values,
 * the certificate in secure storage, and what the bank server recorded. Certificate reads the
 * stored certificate under the same key the app uses. Refused signs in with given values, checks
 * the message and returns to LoginPage. Each test builds its own Phone, so it starts with a fresh
 * server and empty storage.
 */
using System.Linq;
using NorvoNix.BankServer;
using Xamarin.Essentials;
using Xunit;

namespace NorvoNix.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Blocks on the storage read; a null result means nothing is stored, as the add-terminal
        /// refusal test expects.
        /// </summary>
        static string Certificate(string tel) => SecureStorage.GetAsync(TraitementFunction.Sha512(TraitementFunction.EncryptStringWithMD5(tel))).Result;

        static void Refused(Phone p, string tel, string pass, string message)
        {
            p.Type("Téléphone", tel);
            p.Type("Mot de passe", pass);
            p.Tap("[Se connecter]");
            p.Has(message);
            p.Tap("[OK]");
            p.Has("--- LoginPage ---");
        }

        [Fact]
        public void StartShowsLoginPage()
        {
            using var p = new Phone();
            Assert.StartsWith("--- LoginPage ---", p.Screen);
            foreach (var text in new[] { "[Connexion]", "[Nouveau compte]", "Votre banque dans votre poche.", "{Téléphone: }", "{Mot de passe: }", "[Se connecter]", "[Mot de passe oublié ?]" })
                p.Has(text);
        }

        [Fact]
        public void SignInShowsHomePageAndFillsSession()
        {
            using var p = new Phone();
            // Session is cleared first, so the values checked below can only come from this
            // sign-in.
            Session.UserId = Session.Token = null;
            p.AddTerminal();
            // Adding the terminal stores, under the phone's key, the one certificate that the
            // server holds for customer 1001.
            Assert.Equal(p.Bank.Customers[0].Certificats.Single(), Certificate(Phone.Tel));
            p.Has("--- LoginPage ---");
            p.Type("Téléphone", Phone.Tel);
            p.Type("Mot de passe", Phone.Pass);
            p.Tap("[Se connecter]");
            p.Has("--- HomePage ---");
            p.Has("Jean Mbarga");
            Assert.Equal(("1001", "Jean", "Mbarga", Phone.Tel), (Session.UserId, Session.FirstName, Session.LastName, Session.PhoneNumber));
            Assert.False(string.IsNullOrEmpty(Session.Token));
        }

        [Fact]
        public void SignInRefusals()
        {
            using var p = new Phone();
            // Signing in with both fields empty is refused before any other check.
            p.Tap("[Se connecter]");
            p.Has("Veuillez remplir tous les champs.");
            p.Tap("[OK]");
            // The refusals are checked in order: number format, password rules, then no stored
            // certificate.
            Refused(p, "12345", Phone.Pass, "Numéro de téléphone invalide.");
            Refused(p, Phone.Tel, "azerty", "Le mot de passe doit avoir au moins 6 caractères");
            // A number and password written in the code get no session of their own.
            Refused(p, "699000000", "Google", "Le mot de passe doit avoir au moins 6 caractères");
            Refused(p, Phone.Tel, Phone.Pass, "Aucun certificat pour ce téléphone");
            p.AddTerminal();
            // Once the certificate exists, a wrong password is refused by the server.
            Refused(p, Phone.Tel, "Azerty@2", "Incorrect phone number or password");
            // This phone's certificate put under another customer's phone is refused by the server.
            p.Bank.Customers.Add(new Customer { Id = "1002", Phone = "699000111", Password = Phone.Pass, IdentityNumber = "CNI999999" });
            // Copies the first phone's certificate under the key of the new customer's number.
            SecureStorage.SetAsync(TraitementFunction.Sha512(TraitementFunction.EncryptStringWithMD5("699000111")), Certificate(Phone.Tel)).Wait();
            Refused(p, "699000111", Phone.Pass, "This terminal is not registered for this phone number");
        }

        [Fact]
        public void ForgotPasswordShowPasswordAndLoginForm()
        {
            using var p = new Phone();
            p.Tap("[Mot de passe oublié ?]");
            p.Has("Pour réinitialiser votre mot de passe, rendez-vous dans votre agence.");
            p.Tap("[OK]");
            p.Type("Mot de passe", Phone.Pass);
            p.Has("{Mot de passe: ********}");
            // Each tap on the visibility image switches between the masked and the clear password.
            p.Tap("[img:baseline_visibility_off");
            p.Has("{Mot de passe: " + Phone.Pass + "}");
            p.Tap("[img:baseline_visibility_off");
            p.Has("{Mot de passe: ********}");
            // The down arrow hides the form, and Connexion shows it again.
            p.Tap("[img:baseline_keyboard_arrow_down");
            Assert.DoesNotContain("{Téléphone", p.Screen);
            p.Tap("[Connexion]");
            p.Has("{Téléphone: }");
        }

        [Fact]
        public void OtherPageAgenciesAndHelp()
        {
            using var p = new Phone();
            p.Tap("[img:baseline_more_vert_white_24.png]");
            p.Has("--- OtherPage ---");
            p.Tap("[img:baseline_keyboard_arrow_left");
            p.Has("--- LoginPage ---");
            p.Tap("[img:baseline_more_vert_white_24.png]");
            // Nos agences and Demander de l'aide are reached by sending the number of the line two
            // below their text.
            p.Send((p.Line("Nos agences") + 2).ToString());
            p.Has("--- AgencesPages ---");
            p.Has("AGENCE CENTRALE");
            p.Tap("[img:baseline_keyboard_arrow_left");
            p.Send((p.Line("Demander de l'aide") + 2).ToString());
            p.Has("--- HelpPage ---");
            p.Tap("(tap) WhatsApp");
            // Both help actions use the same number, one through a WhatsApp link and one as a
            // call.
            p.Has("OPEN whatsapp://send?phone=555012345");
            p.Tap("(tap) Tél");
            p.Has("CALL 555012345");
            p.Tap("[img:baseline_keyboard_arrow_left");
            p.Has("--- OtherPage ---");
        }

        [Fact]
        public void AddTerminalRefusalsKeepTheCertificateOut()
        {
            using var p = new Phone();
            p.Tap("[img:baseline_more_vert_white_24.png]");
            p.Tap("[button]");
            p.Tap("[Continuer]");
            p.Has("Veuillez remplir tous les champs.");
            p.Tap("[OK]");
            p.Type("Téléphone", Phone.Tel);
            p.Type("Mot de passe", Phone.Pass);
            p.Type("Numéro", "CNI000000");
            p.Tap("[Continuer]");
            p.Has("Identity number does not match");
            p.Tap("[OK]");
            p.Type("Numéro", Phone.Cni);
            p.Tap("[Continuer]");
            // Cancelling the OTP prompt returns to the form, and a later wrong OTP is refused.
            p.Tap("[Annuler]");
            p.Has("--- AddTerminalPage ---");
            p.Tap("[Continuer]");
            p.Type("Code OTP", "000000");
            p.Tap("[OK]");
            p.Has("Invalid or expired OTP");
            p.Tap("[OK]");
            // After the refusals no certificate exists in storage or on the server, so sign-in
            // still fails for want of one.
            Assert.Null(Certificate(Phone.Tel));
            Assert.Empty(p.Bank.Customers[0].Certificats);
            p.Tap("[img:baseline_keyboard_arrow_left");
            p.Has("--- OtherPage ---");
            p.Tap("[img:baseline_keyboard_arrow_left");
            Refused(p, Phone.Tel, Phone.Pass, "Aucun certificat pour ce téléphone");
        }

        [Fact]
        public void NewAccountIsRegisteredWithTheServer()
        {
            using var p = new Phone();
            p.Tap("[Nouveau compte]");
            // These fields are found by their placeholder text, such as "6xxxxxxxx" for the phone.
            p.Type("6xxxxxxxx", "699111222");
            p.Type("Type de pièce", "Passeport");
            p.Type("XXXXXXXXXX", "P1234567");
            p.Tap("[Continuer]");
            p.Has("--- RegisterPage2 ---");
            p.Type("Type de compte", "Compte epargne");
            p.Type("xxxxxxxx", "100020000000000044");
            p.Type("OU890324C", "123456");
            p.Tap("[Continuer]");
            p.Has("Your request is recorded");
            p.Tap("[OK]");
            p.Has("--- LoginPage ---");
            // The single pending request holds what was typed, with "Compte epargne" recorded as
            // account type 2.
            var q = p.Bank.Pending.Single();
            Assert.Equal(("699111222", "Passeport", "P1234567", 2, "100020000000000044", "123456"),
                (q.Phone, q.IdentityType, q.IdentityNumber, q.AccountTypeId, q.AccountNumber, q.AgentCode));
        }

        [Fact]
        public void NewAccountRefusalsAndBackButtons()
        {
            using var p = new Phone();
            p.Tap("[Nouveau compte]");
            p.Tap("[Continuer]");
            p.Has("Veuillez remplir tous les champs.");
            p.Tap("[OK]");
            p.Type("6xxxxxxxx", "12345");
            p.Type("Type de pièce", "CNI");
            p.Type("XXXXXXXXXX", "CNI555555");
            p.Tap("[Continuer]");
            p.Has("Numéro de téléphone invalide.");
            p.Tap("[OK]");
            p.Type("6xxxxxxxx", "699111222");
            p.Tap("[Continuer]");
            // The second Continuer is on RegisterPage2, whose fields are still empty.
            p.Tap("[Continuer]");
            p.Has("Veuillez remplir tous les champs.");
            p.Tap("[OK]");
            p.Type("Type de compte", "Compte courant");
            p.Type("xxxxxxxx", "100020000000000055");
            p.Type("OU890324C", "999999");
            p.Tap("[Continuer]");
            // The server does not know agent code 999999, so nothing is left pending.
            p.Has("Unknown agent code");
            p.Tap("[OK]");
            Assert.Empty(p.Bank.Pending);
            p.Tap("[img:baseline_keyboard_arrow_left");
            p.Has("--- RegisterPage1 ---");
            p.Tap("[img:baseline_keyboard_arrow_left");
            p.Has("--- LoginPage ---");
        }
    }
}
