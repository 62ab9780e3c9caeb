/*
 * Drives a login screen: it holds the phone and password entries, a language picker, and commands
 * for logging in, registering, opening another page and showing a password-reset notice. Each of
 * these actions sets CanEdite to false and CanExecute to true while it runs, and sets them back
 * when it finishes. CanExecute being true disables the four Command instances through their
 * !CanExecute predicate. Login checks the entries locally and reads a stored certificate from
 * SecureStorage under a key derived from the phone number. It then posts all three to the server
 * and, on success, fills Session and replaces App.Current.MainPage with HomePage. Each failure is
 * shown in a popup that the method waits on until the user closes it.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace NorvoNix
{
    public class LoginViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private string password;
        private string telephone;
        /// <summary>
        /// Inverted meaning: true while an action is running; the Command buttons only run when it
        /// is false.
        /// </summary>
        private bool canExecute;
        /// <summary>
        /// Each display name is a Func, so the label is read from AppResource at call time and
        /// follows the current resource culture. A null Culture stands for the device culture. The
        /// same list feeds both the action sheet and GetCurrentLanguageName.
        /// </summary>
        List<(Func<string> Name, string? Culture)> languageMapping { get; } = new()
        {
            new(() => Resources.AppResource.Systeme, null),
            new (() => Resources.AppResource.English, "en"),
            new (() => Resources.AppResource.French, "fr"),
        };
        /// <summary>
        /// LocalizedString takes its text from GetCurrentLanguageName, so a bound label shows the
        /// active language and can be refreshed when LocalizationResourceManager changes culture.
        /// </summary>
        public LocalizedString CurrentLanguage { get; }
        /// <summary>
        /// Starts true so the entries are editable before any action runs.
        /// </summary>
        private bool canEdite = true;

        public LoginViewModel()
        {
            // The commands are built before anything sets CanExecute, because the CanExecute
            // setter calls ChangeCanExecute on four of them and would fail on a null command.
            // ChangeLanguageCommand gets no predicate, so CanExecute does not disable it.
            CurrentLanguage = new LocalizedString(GetCurrentLanguageName);
            NewAccountCommand = new Command(async () => { await NewAccount(); }, () => !CanExecute);
            ChangeLanguageCommand = new AsyncCommand(ChangeLanguage);
            OtherPageCommand = new Command(async () => { await OtherPage(); }, () => !CanExecute);
            LoginCommand = new Command(async () => { await Login(); }, () => !CanExecute);
            ForgotPasswordCommand = new Command(async () => { await ForgotPassword(); }, () => !CanExecute);
        }

        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged();
            }
        }
        public string Telephone
        {
            get { return telephone; }
            set
            {
                telephone = value;
                OnPropertyChanged();

            }
        }
        public bool CanEdite
        {
            get
            {
                return canEdite;
            }
            set
            {
                canEdite = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The setter tells the four Command instances to re-query !CanExecute, so setting it true
        /// greys them out and setting it false re-enables them. ChangeLanguageCommand is not
        /// refreshed here.
        /// </summary>
        public bool CanExecute
        {
            get
            {
                return canExecute;
            }
            set
            {
                canExecute = value;
                OnPropertyChanged();

                NewAccountCommand.ChangeCanExecute();
                LoginCommand.ChangeCanExecute();
                ForgotPasswordCommand.ChangeCanExecute();
                OtherPageCommand.ChangeCanExecute();
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command NewAccountCommand { get; }

        public Command LoginCommand { get; }
        public Command ForgotPasswordCommand { get; }
        public Command OtherPageCommand { get; }
        public IAsyncCommand ChangeLanguageCommand { get; }

        /// <summary>
        /// CallerMemberName fills name with the calling property, so each setter raises
        /// PropertyChanged for itself.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// The short delay yields to the UI loop after the flags change and before the main page is
        /// replaced with the registration page. The flags are then reset on this view model even
        /// though its page is no longer the main page.
        /// </summary>
        async Task NewAccount()
        {
            CanEdite = false;
            CanExecute = true;
            await Task.Delay(10);
            App.Current.MainPage = new RegisterPage1();
            CanExecute = false;
            CanEdite = true;
        }
        /// <summary>
        /// Same sequence as NewAccount, but it opens OtherPage.
        /// </summary>
        async Task OtherPage()
        {
            CanEdite = false;
            CanExecute = true;
            await Task.Delay(10);
            App.Current.MainPage = new OtherPage();
            CanExecute = false;
            CanEdite = true;
        }
        /// <summary>
        /// Finds the entry whose Culture equals the two-letter code of the current resource culture
        /// and returns its localized label. The system entry has a null Culture, so it never
        /// matches. With no match, SingleOrDefault gives a default tuple whose Name is null, the ?.
        /// yields null, and the culture's DisplayName is used instead. Example: "fr-CA" gives "fr"
        /// and the French label, while "de-DE" matches nothing and falls back to DisplayName.
        /// </summary>
        string GetCurrentLanguageName()
        {
            return languageMapping.SingleOrDefault(m => m.Culture == LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName).Name?.Invoke()
                ?? LocalizationResourceManager.Current.CurrentCulture.DisplayName;
        }

        /// <summary>
        /// Lists the labels in the current language and applies the chosen culture. The finally
        /// block restores the flags on every exit, including the early return when nothing was
        /// chosen.
        /// </summary>
        async Task ChangeLanguage()
        {
            try
            {
                CanEdite = false;
                CanExecute = true;

                var selectedName = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(Resources.AppResource.ChangeLanguage, null, null,
                    languageMapping.Select(m => m.Name()).ToArray());
                // A null result means no label was picked; the culture is left unchanged.
                if (selectedName == null)
                {
                    return;
                }
                // The choice is mapped back by comparing labels, so the labels must stay distinct;
                // two equal labels would make Single throw.
                var selectedCulture = languageMapping.Single(m => m.Name() == selectedName).Culture;
                // The system entry falls back to CultureInfo.CurrentCulture. Any other entry
                // builds a culture from its code, for example "en".
                LocalizationResourceManager.Current.CurrentCulture = selectedCulture == null ? CultureInfo.CurrentCulture : new CultureInfo(selectedCulture);
            }
            finally
            {
                CanExecute = false;
                CanEdite = true;
            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure: empty entries, phone format,
        /// password rule, then a missing stored certificate. Each failure pushes a popup, waits on
        /// PopupClosedTask, clears the popup stack with PopAllAsync, restores the flags and
        /// returns. The server is called only after every check passes.
        /// </summary>
        async Task Login()
        {

            CanEdite = false;
            CanExecute = true;
            try
            {
                if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(Telephone))
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, NorvoNix.Resources.AppResource.ErrorEmptyEntry, DynamicPopUpViewModel.EnumInputType.Ok);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);

                    CanExecute = false;
                    CanEdite = true;
                    return;
                }
                if (!EntryValidator.IsValidPhoneNumber(Telephone))
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, NorvoNix.Resources.AppResource.ErrorPhoneNumber, DynamicPopUpViewModel.EnumInputType.Ok);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);

                    CanExecute = false;
                    CanEdite = true;
                    return;
                }
                // The named arguments set the rule EntryValidator applies: a length of 6 and one
                // each of special character, digit, lowercase letter and uppercase letter.
                if (!EntryValidator.IsValidPassword(Password, length: 6, expectedSpecialCharacter: 1,
                         expectedDigits: 1, expectedLowerCaseLetter: 1, expectedUpperCaseLetter: 1))
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, NorvoNix.Resources.AppResource.ErrorIncorrectPassworrd, DynamicPopUpViewModel.EnumInputType.Ok);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                    CanExecute = false;
                    CanEdite = true;
                    return;
                }
                // The SecureStorage key comes from the phone number through EncryptStringWithMD5
                // and then Sha512. It must be computed exactly as it was when the certificate was
                // stored. A missing key returns null, which the check below rejects along with an
                // empty value.
                var certificat = await SecureStorage.GetAsync(TraitementFunction.Sha512(TraitementFunction.EncryptStringWithMD5(Telephone)));
                if (string.IsNullOrEmpty(certificat))
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, NorvoNix.Resources.AppResource.ErrorCertificat, DynamicPopUpViewModel.EnumInputType.Ok);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);

                    CanExecute = false;
                    CanEdite = true;
                    return;
                }
                // Newtonsoft serializes this anonymous object with the property names Phone,
                // Password and Certificat, which form the JSON body sent to the login endpoint.
                var connectUser = new  { Phone = Telephone, Password = Password , Certificat=certificat };
                string uri = new ApiParameter().ServeurName + "/Authenticate/login";
                // A new HttpClient is created per attempt and disposed by the using declaration
                // when Login exits.
                using var httpClient = new HttpClient();
                HttpContent content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(connectUser));
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                httpClient.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                using var response = await httpClient.PostAsync(new Uri(uri), content);
                // On success the body is a Response envelope. Its Data is turned back into a
                // string and parsed again as LoginResponse, and an empty Data string counts as a
                // failed login.
                if (response.IsSuccessStatusCode)
                {
                    var loginData = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync()).Data.ToString();

                    if (!string.IsNullOrEmpty(loginData))
                    {
                        var loginResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponse>(loginData);
                        // The user fields and the token go into Session, where MyAccountsViewModel
                        // later reads Token and UserId to request the account list.
                        Session.UserId = loginResponse.UserId;
                        Session.FirstName = loginResponse.FirstName;
                        Session.LastName = loginResponse.LastName;
                        Session.PhoneNumber = loginResponse.Phone;
                        Session.Token = loginResponse.Token;
                        Session.Expiration = loginResponse.Expiration;

                        // HomePage is given null and replaces the login page; the flags are still
                        // reset afterwards.
                        App.Current.MainPage = new HomePage(null);
                        CanExecute = false;
                        CanEdite = true;
                        return;
                    }
                    else
                    {
                        var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, NorvoNix.Resources.AppResource.LoginFaild, DynamicPopUpViewModel.EnumInputType.Ok);
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
                        await popup.PopupClosedTask;
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                        CanExecute = false;
                        CanEdite = true;
                        return;
                    }
                }
                // Reached only for a non-success status, because the success branch always
                // returns. The body is read as a Response and its Message becomes the popup text.
                var errorResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, errorResponse.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
                await popup1.PopupClosedTask;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                CanExecute = false;
                CanEdite = true;
            }
            catch (Exception ex)
            {
                var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
                await popup1.PopupClosedTask;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                CanExecute = false;
                CanEdite = true;
            }
        }
        /// <summary>
        /// Only shows the ResetPass notice in a Work-type popup; no request is made. The Command
        /// buttons stay disabled until the popup closes.
        /// </summary>
        public async Task ForgotPassword()
        {
            try
            {
                CanEdite = false;
                CanExecute = true;
                var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Work, NorvoNix.Resources.AppResource.ResetPass, DynamicPopUpViewModel.EnumInputType.Ok);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
                await popup1.PopupClosedTask;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                CanExecute = false;
                CanEdite = true;
            }
            catch (Exception ex)
            {
                var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
                await popup1.PopupClosedTask;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                CanExecute = false;
                CanEdite = true;
            }
        }
    }
}
