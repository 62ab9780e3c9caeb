/*
 * Registers this device as a terminal for a phone number, using two server calls. AddTerminal
 * validates the phone, password and identity number and posts them to AddTerminal. It then opens a
 * popup for the OTP and posts everything again, with the OTP, to ConfirmTerminal. The returned
 * certificate is kept in secure storage under a key hashed from the phone number, and the login
 * page is shown. CanExecute and CanEdite change together while the flow runs, which disables both
 * commands, and finally restores them whatever the outcome.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorvoNix
{
    public class AddTerminalViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool canExecute;
        /// <summary>
        /// Starts as true so the entries are editable when the page opens.
        /// </summary>
        private bool canEdite = true;
        private string telephone;
        private string password;
        private string identityNumber;

        public AddTerminalViewModel()
        {
            AddTerminalCommand = new Command(async () => await AddTerminal(), () => !CanExecute);
            // The back command is also blocked while a request is running.
            BackToOtherPageCommand = new Command(() => App.Current.MainPage = new OtherPage(), () => !CanExecute);
        }

        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged();
                AddTerminalCommand.ChangeCanExecute();
                BackToOtherPageCommand.ChangeCanExecute();
            }
        }
        public bool CanEdite { get { return canEdite; } set { canEdite = value; OnPropertyChanged(); } }
        public string Telephone { get { return telephone; } set { telephone = value; OnPropertyChanged(); } }
        public string Password { get { return password; } set { password = value; OnPropertyChanged(); } }
        public string IdentityNumber { get { return identityNumber; } set { identityNumber = value; OnPropertyChanged(); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command AddTerminalCommand { get; }
        public Command BackToOtherPageCommand { get; }

        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }



        async Task AddTerminal()
        {
            CanEdite = false;
            CanExecute = true;
            try
            {
                // All three fields must be filled before the format is checked.
                if (string.IsNullOrEmpty(Telephone) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(IdentityNumber))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                // The phone must be exactly nine digits starting with 6, e.g. 690123456.
                if (!EntryValidator.IsValidPhoneNumber(Telephone))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorPhoneNumber);
                    return;
                }
                var response = await new ApiParameter().PostAsync("/Authenticate/AddTerminal", new { Phone = Telephone, Password, IdentityNumber });
                var apiResponse = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                // A failed status or an empty Data both stop the flow; CallAPIFaild is shown when
                // the server sent no Message.
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(apiResponse.Data?.ToString()))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message ?? Resources.AppResource.CallAPIFaild);
                    return;
                }
                // Item1 says how the popup closed, Item2 carries the OTP typed in Champ01.
                var otpPopup = new AddTerminalPopUp();
                await PopupNavigation.Instance.PushAsync(otpPopup);
                var result = await otpPopup.PopupClosedTask;
                // Clears every popup still on the stack once the OTP popup has answered.
                await PopupNavigation.Instance.PopAllAsync();
                // A null result or Cancel abandons the flow quietly, and ConfirmTerminal is never
                // called.
                if (result == null || result.Item1 == DynamicPopUpViewModel.EnumOutputType.Cancel)
                    return;
                // Resends the same three fields and adds the OTP from Item2 of the popup result.
                response = await new ApiParameter().PostAsync("/Authenticate/ConfirmTerminal", new { Phone = Telephone, Password, IdentityNumber, Otp = result.Item2 });
                apiResponse = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                var certificate = apiResponse.Data?.ToString();
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(certificate))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message ?? Resources.AppResource.CallAPIFaild);
                    return;
                }
                // The storage key is the phone's MD5 hex hashed again with SHA-512, which gives
                // 128 hex characters. The same phone always maps to the same key, so confirming
                // again overwrites the earlier certificate.
                await SecureStorage.SetAsync(TraitementFunction.Sha512(TraitementFunction.EncryptStringWithMD5(Telephone)), certificate);
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Success, Resources.AppResource.SuccessAddTerminal);
                App.Current.MainPage = new LoginPage();
            }
            catch (Exception ex)
            {
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                // Both flags are restored on every path, including validation failures and Cancel.
                CanExecute = false;
                CanEdite = true;
            }
        }
    }
}
