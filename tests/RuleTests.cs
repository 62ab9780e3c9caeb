/*
 * Checks helpers directly, without starting a Phone: the phone and password validators, the
 * prefix-to-operator mapping against both static operator lists, the popup visibility converter,
 * and the key under which certificates are stored.
 */
using System.Linq;
using Xunit;

namespace NorvoNix.Tests
{
    // The rules the jobs rest on that need no screen.
    public class RuleTests
    {
        [Fact]
        public void PhoneNumberIsNineDigitsStartingWithSix()
        {
            Assert.True(EntryValidator.IsValidPhoneNumber("677000001"));
            // The rejected numbers are eight digits, ten digits, a leading 7, and a letter.
            Assert.False(EntryValidator.IsValidPhoneNumber("67700000"));
            Assert.False(EntryValidator.IsValidPhoneNumber("6770000011"));
            Assert.False(EntryValidator.IsValidPhoneNumber("777000001"));
            Assert.False(EntryValidator.IsValidPhoneNumber("67700000a"));
        }

        // As sign-in and the password change call it: 6 long, a special character, a digit, a lower and an upper case letter.
        [Fact]
        public void PasswordNeedsEachKindOfCharacter()
        {
            bool Valid(string s) => EntryValidator.IsValidPassword(s, length: 6, expectedSpecialCharacter: 1,
                expectedDigits: 1, expectedLowerCaseLetter: 1, expectedUpperCaseLetter: 1);
            Assert.True(Valid("Aze@r1"));
            // Each rejected password lacks exactly one requirement: five long, then no special
            // character, no digit, no lower case and no upper case letter.
            Assert.False(Valid("Ze@r1"));
            Assert.False(Valid("Azerr1"));
            Assert.False(Valid("Aze@rt"));
            Assert.False(Valid("AZE@R1"));
            Assert.False(Valid("aze@r1"));
        }

        [Fact]
        public void EveryOperatorsNumbersMapToItInBothLists()
        {
            // Each prefix plus six zeros makes a nine-digit number. Its operator must match
            // exactly one credit entry by Abr, and one mobile money entry by Sigle except for
            // NEXTTEL, which has none.
            var numbers = new[] { ("ORANGE", new[] { "655", "659", "690", "699", "640" }), ("MTN", new[] { "650", "654", "670", "679", "680", "684" }), ("NEXTTEL", new[] { "660", "669" }) };
            var mobileMoney = DonneesStatiques.GetOperateurMobileMoney();
            var credit = DonneesStatiques.GetOperateurTransfereCredit();
            foreach (var (op, prefixes) in numbers)
                foreach (var prefix in prefixes)
                {
                    var found = TraitementFunction.getOperator(prefix + "000000");
                    Assert.Equal(op, credit.Single(o => o.Abr == found).Abr);
                    Assert.Equal(op == "NEXTTEL" ? 0 : 1, mobileMoney.Count(o => o.Sigle == found));
                }
            // Prefixes outside every operator must match no entry in either list.
            foreach (var prefix in new[] { "620", "685", "641" })
            {
                var found = TraitementFunction.getOperator(prefix + "000000");
                Assert.DoesNotContain(mobileMoney, o => o.Sigle == found);
                Assert.DoesNotContain(credit, o => o.Abr == found);
            }
        }

        [Fact]
        public void PopupConverterMatchesWholeNamesOfTheParameter()
        {
            var c = new PopUpTypeToIsVisibleConverter();
            // The parameter lists names separated by "|"; Ok is not visible under
            // "OKCANCEL|OKCANCELWITHINPUT", even though OK begins both names.
            bool Visible(DynamicPopUpViewModel.EnumInputType t, string names) => (bool)c.Convert(t, typeof(bool), names, null);
            Assert.True(Visible(DynamicPopUpViewModel.EnumInputType.OkCancel, "OKCANCEL|OKCANCELWITHINPUT"));
            Assert.True(Visible(DynamicPopUpViewModel.EnumInputType.OkCancelWithInput, "OKCANCEL|OKCANCELWITHINPUT"));
            Assert.False(Visible(DynamicPopUpViewModel.EnumInputType.Ok, "OKCANCEL|OKCANCELWITHINPUT"));
            Assert.True(Visible(DynamicPopUpViewModel.EnumInputType.YesNo, "YESNO"));
            Assert.False(Visible(DynamicPopUpViewModel.EnumInputType.YesNo, "OK"));
        }

        // Sign-in finds the certificate add-terminal stored under this key.
        [Fact]
        public void CertificateKeyIsStableAndPhoneSpecific()
        {
            // The key is the SHA-512 of the MD5 encryption of the number; it repeats for the same
            // phone and differs for another.
            string Key(string tel) => TraitementFunction.Sha512(TraitementFunction.EncryptStringWithMD5(tel));
            Assert.Equal(Key(Phone.Tel), Key(Phone.Tel));
            Assert.NotEqual(Key(Phone.Tel), Key("699000001"));
        }
    }
}
