using System;

namespace NorvoNix
{
    /// <summary>
    /// The signed-in user, filled by sign-in and cleared by TraitementFunction.Deconnexion.
    /// </summary>
    public static class Session
    {
        public static string UserId { get; set; }
        public static string FirstName { get; set; }
        public static string LastName { get; set; }
        public static string PhoneNumber { get; set; }
        public static string Token { get; set; }
        public static string Expiration { get; set; }
    }

    public class ApiParameter
    {
        /// <summary>
        /// The bank server's address, from the NORVONIX_SERVER setting (this machine by default).
        /// </summary>
        public string ServeurName { get; } = Environment.GetEnvironmentVariable("NORVONIX_SERVER") ?? "http://127.0.0.1:5080";
    }
}
