/*
 * Helpers for hashing, phone prefixes and logout, plus input validators and the two
 * platform-service interfaces. The hashes return lowercase hex of the UTF-8 bytes. Deconnexion
 * clears every Session field before it shows the login page.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace NorvoNix
{
    public static class TraitementFunction
    {
        public static string Sha512(string value)
        {
            using (var sha = SHA512.Create())
                return Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(value)));
        }

        public static string EncryptStringWithMD5(string value)
        {
            using (var md5 = MD5.Create())
                return Hex(md5.ComputeHash(Encoding.UTF8.GetBytes(value)));
        }

        /// <summary>
        /// Each byte becomes two lowercase hex digits, so MD5 gives 32 characters and SHA-512 gives
        /// 128.
        /// </summary>
        static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));

        /// <summary>
        /// The operator of a Cameroonian mobile number, from its prefix; empty when none matches.
        /// </summary>
        public static string getOperator(string phone)
        {
            // Only the prefix is checked, not the length; for example 655 gives ORANGE, 650 gives
            // MTN and 660 gives NEXTTEL. A null phone makes Regex.IsMatch throw.
            if (Regex.IsMatch(phone, "^(65[5-9]|69[0-9]|640)")) return "ORANGE";
            if (Regex.IsMatch(phone, "^(65[0-4]|67[0-9]|68[0-4])")) return "MTN";
            if (Regex.IsMatch(phone, "^66[0-9]")) return "NEXTTEL";
            return "";
        }

        public static void Deconnexion()
        {
            Session.UserId = null;
            Session.FirstName = null;
            Session.LastName = null;
            Session.PhoneNumber = null;
            Session.Token = null;
            Session.Expiration = null;
            App.Current.MainPage = new LoginPage();
        }
    }

    public static class EntryValidator
    {
        public static bool IsValidPhoneNumber(string phone)
        {
            // Exactly nine digits with a leading 6; a null input gives false.
            return phone != null && Regex.IsMatch(phone, "^6[0-9]{8}$");
        }

        public static bool IsValidPassword(string password, int length, int expectedSpecialCharacter, int expectedDigits,
            int expectedLowerCaseLetter, int expectedUpperCaseLetter)
        {
            // Each count is a minimum, and any character that is neither letter nor digit,
            // including a space, counts as special. For example, "Abcde1!" passes with 6, 1, 1, 1,
            // 1.
            return password != null && password.Length >= length
                && password.Count(c => !char.IsLetterOrDigit(c)) >= expectedSpecialCharacter
                && password.Count(char.IsDigit) >= expectedDigits
                && password.Count(char.IsLower) >= expectedLowerCaseLetter
                && password.Count(char.IsUpper) >= expectedUpperCaseLetter;
        }
    }

    /// <summary>
    /// Implemented per platform and registered with DependencyService at startup.
    /// </summary>
    public interface ILanguageService
    {
        void SetLanguage(string culture);
    }

    public interface ISaveImage
    {
        System.Threading.Tasks.Task SaveImageAsync(Xamarin.Forms.View view, string name);
    }
}
