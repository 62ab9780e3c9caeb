using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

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

        /// <summary>
        /// Posts the parameters as JSON to the route, with the session's token when there is one.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string route, object param)
        {
            using var client = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(param));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (Session.Token != null)
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
            return await client.PostAsync(new Uri(ServeurName + route), content);
        }

        /// <summary>
        /// The account types the server offers, or null when it gives none.
        /// </summary>
        public async Task<ObservableCollection<AccountType>> GetAccountTypesAsync()
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            using var response = await client.GetAsync(ServeurName + "/Accounts/GetAccoutType");
            var typesJson = response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync()).Data?.ToString() : null;
            return string.IsNullOrEmpty(typesJson) ? null : JsonConvert.DeserializeObject<ObservableCollection<AccountType>>(typesJson);
        }
    }
}
