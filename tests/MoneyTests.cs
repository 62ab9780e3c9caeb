/*
 * Drives the money screens of the running app through a Phone, checking each refusal, the
 * confirmation text and the balance afterwards. Open reaches an item through the image menu, Fill
 * types the form, and Refused taps Continuer, checks the message and dismisses it. Each test signs
 * in first and reads the balance of the bank server's first account, which starts at 250000.
 */
using System.Linq;
using Xunit;

namespace NorvoNix.Tests
{
    // Send to mobile money, deposit from mobile money, airtime and bank transfer, from the HomePage menu.
    public class MoneyTests
    {
        const string Send = "ENVOYER DE L'ARGENT", Deposit = "VERSEMENT BANCAIRE", Airtime = "PAIEMENT";

        /// <summary>
        /// The group is tapped only when its item is not already listed, so a group that is already
        /// open is not tapped a second time.
        /// </summary>
        static void Open(Phone p, string group, string item)
        {
            p.Tap("[img:menu.png]");
            if (!p.Screen.Contains(") " + item)) p.Tap(group);
            p.Tap(") " + item);
        }

        static void Fill(Phone p, string tel, string montant)
        {
            p.Type("Téléphone", tel);
            p.Type("Montant", montant);
            // Fields print as "{Label: value}", so "{Motif" is on the screen only when the form
            // has that field.
            if (p.Screen.Contains("{Motif")) p.Type("Motif", "loyer");
        }

        static void Refused(Phone p, string text)
        {
            p.Tap("[Continuer]");
            p.Has(text);
            p.Tap("[OK]");
        }

        static decimal Balance(Phone p) => p.Bank.Accounts[0].Balance;

        [Theory]
        [InlineData(Send, "Mobile Money", "300000", "Insufficient balance")]
        [InlineData(Deposit, "Depuis Mobile Money", "0", "Invalid amount")]
        [InlineData(Airtime, "Achat de crédit", "300000", "Insufficient balance")]
        public void ChecksRefuseInOrder(string group, string item, string bad, string refusal)
        {
            using var p = new Phone();
            p.SignIn();
            // The customer's accounts are emptied so that the account check can be reached, and a
            // copy is kept to restore them later. The refusals come in this order: empty fields,
            // operator, account.
            var mine = p.Bank.Customers[0].Accounts;
            var kept = mine.ToList();
            mine.Clear();
            Open(p, group, item);
            Refused(p, "Veuillez remplir tous les champs.");
            Fill(p, "677111222", "5000");
            Refused(p, "Veuillez choisir un opérateur.");
            p.Tap("(item) MTN");
            Refused(p, "Veuillez choisir un compte.");

            // With the accounts back, the form is opened again so that its list is filled; "(item
            // *)" marks the first account as chosen.
            mine.AddRange(kept);
            Open(p, group, item);
            p.Has("(item *) Jean Mbarga Compte courant 100010000000000011 250000 XAF");
            p.Tap("(item) MTN");
            // Eight digits fail the number check, and 699 is an Orange prefix, so it does not
            // match MTN.
            Fill(p, "67711122", "5000");
            Refused(p, "Numéro de téléphone invalide.");
            p.Type("Téléphone", "699111222");
            Refused(p, "Ce numéro n'appartient pas à l'opérateur choisi.");
            Fill(p, "677111222", bad);
            Refused(p, refusal);
            // No refused step moved any money.
            Assert.Equal(250000, Balance(p));
        }

        [Fact]
        public void SendToMobileMoneyDebitsOnTheRightPin()
        {
            using var p = new Phone();
            p.SignIn();
            Open(p, Send, "Mobile Money");
            p.Tap("(item) MTN Mobile Money");
            Fill(p, "677111222", "5000");
            p.Tap("[Continuer]");
            // 5000 sent plus 100 fees gives the 5100 total debit.
            p.Has("Vous allez envoyer 5000 FCFA  au numéro 677111222. Commission : 0 FCFA, frais : 100 FCFA. Total débité : 5100 FCFA");
            p.Tap("[Annuler]");
            p.Has("{Téléphone: 677111222}");
            Assert.Equal(250000, Balance(p));

            // A wrong PIN shows its error without a success message and leaves the balance
            // unchanged.
            p.Tap("[Continuer]");
            p.Type("Code PIN", "9999");
            p.Tap("[OK]");
            p.Has("Incorrect PIN");
            Assert.DoesNotContain("Transaction réussie", p.Screen);
            p.Tap("[OK]");
            Assert.Equal(250000, Balance(p));

            p.Tap("[Continuer]");
            p.Type("Code PIN", Phone.Pin);
            p.Tap("[OK]");
            p.Has("Transaction réussie.");
            p.Tap("[OK]");
            p.Has("--- HomePage ---");
            p.Has("Accueil");
            // 250000 - 5100 = 244900, debited only after the correct PIN.
            Assert.Equal(244900, Balance(p));
        }

        [Fact]
        public void DepositFromMobileMoneyCreditsOnTheWalletCode()
        {
            using var p = new Phone();
            p.SignIn();
            Open(p, Deposit, "Depuis Mobile Money");
            p.Tap("(item) Orange Money");
            Fill(p, "699000002", "5000");
            p.Tap("[Continuer]");
            // The PIN for a deposit is the OTP that the server issued for the wallet number, read
            // back with LastOtp. The balance becomes 250000 + 5000 = 255000.
            p.Type("Code PIN", p.Bank.LastOtp("699000002"));
            p.Tap("[OK]");
            p.Has("Versement depuis Orange Money effectué.");
            p.Tap("[OK]");
            Assert.Equal(255000, Balance(p));

            Open(p, Deposit, "Depuis Mobile Money");
            p.Tap("(item) MTN Mobile Money");
            Fill(p, "677111222", "5000");
            p.Tap("[Continuer]");
            // A wrong code is refused, Continuer asks again, and the real OTP then brings the
            // balance to 260000.
            p.Type("Code PIN", "000000");
            p.Tap("[OK]");
            p.Has("Invalid or expired OTP");
            p.Tap("[OK]");
            p.Tap("[Continuer]");
            p.Type("Code PIN", p.Bank.LastOtp("677111222"));
            p.Tap("[OK]");
            p.Has("Versement depuis MTN Mobile Money effectué.");
            p.Tap("[OK]");
            p.Has("--- HomePage ---");
            Assert.Equal(260000, Balance(p));
        }

        [Fact]
        public void AirtimeDebitsTheAccount()
        {
            using var p = new Phone();
            p.SignIn();
            Open(p, Airtime, "Achat de crédit");
            p.Tap("(item) MTN");
            Fill(p, "677111222", "1000");
            p.Tap("[Continuer]");
            // 1000 of airtime plus 100 fees; 250000 - 1100 = 248900.
            p.Has("Total débité : 1100 FCFA");
            p.Type("Code PIN", Phone.Pin);
            p.Tap("[OK]");
            p.Has("Transaction réussie.");
            p.Tap("[OK]");
            p.Has("--- HomePage ---");
            Assert.Equal(248900, Balance(p));
        }

        [Fact]
        public void BankTransferShowsAccountsAndComingSoon()
        {
            using var p = new Phone();
            p.SignIn();
            // Both of the customer's accounts are listed, and Continuer only shows a notice before
            // returning to the form.
            Open(p, "VIREMENT", "Compte bancaire");
            p.Has("Jean Mbarga Compte courant 100010000000000011 250000 XAF");
            p.Has("Jean Mbarga Compte epargne 100010000000000022 1000000 XAF");
            p.Tap("[Continuer]");
            p.Has("Coming soon functionality");
            p.Tap("[OK]");
            p.Has("Compte bancaire");
        }
    }
}
