using System;
using System.Net.Http;
using System.Net.Http.Headers;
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
        private bool canEdite = true;
        private string telephone;
        private string password;
        private string identityNumber;

        public AddTerminalViewModel()
        {
            AddTerminalCommand = new Command(async () => await AddTerminal(), () => !CanExecute);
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

        async Task PopUp(DynamicPopUpViewModel.EnumTitleType title, string message)
        {
            var popup = new DynamicPopUpPage(title, message, DynamicPopUpViewModel.EnumInputType.Ok);
            await PopupNavigation.Instance.PushAsync(popup);
            await popup.PopupClosedTask;
            await PopupNavigation.Instance.PopAllAsync();
        }

        async Task<HttpResponseMessage> Post(string route, object param)
        {
            var client = new HttpClient();
            var content = new StringContent(JsonConvert.SerializeObject(param));
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return await client.PostAsync(new Uri(new ApiParameter().ServeurName + route), content);
        }

        async Task AddTerminal()
        {
            CanEdite = false;
            CanExecute = true;
            try
            {
                if (string.IsNullOrEmpty(Telephone) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(IdentityNumber))
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                if (!EntryValidator.IsValidPhoneNumber(Telephone))
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorPhoneNumber);
                    return;
                }
                var response = await Post("/Authenticate/AddTerminal", new { Phone = Telephone, Password, IdentityNumber });
                var obj1 = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(obj1.Data?.ToString()))
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, obj1.Message ?? Resources.AppResource.CallAPIFaild);
                    return;
                }
                // Item1 says how the popup closed, Item2 carries the OTP typed in Champ01.
                var otpPopup = new AddTerminalPopUp();
                await PopupNavigation.Instance.PushAsync(otpPopup);
                var result = await otpPopup.PopupClosedTask;
                await PopupNavigation.Instance.PopAllAsync();
                if (result == null || result.Item1 == DynamicPopUpViewModel.EnumOutputType.Cancel)
                    return;
                response = await Post("/Authenticate/ConfirmTerminal", new { Phone = Telephone, Password, IdentityNumber, Otp = result.Item2 });
                obj1 = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                var certificate = obj1.Data?.ToString();
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(certificate))
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, obj1.Message ?? Resources.AppResource.CallAPIFaild);
                    return;
                }
                await SecureStorage.SetAsync(TraitementFunction.Sha512(TraitementFunction.EncryptStringWithMD5(Telephone)), certificate);
                await PopUp(DynamicPopUpViewModel.EnumTitleType.Success, Resources.AppResource.SuccessAddTerminal);
                App.Current.MainPage = new LoginPage();
            }
            catch (Exception ex)
            {
                await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                CanExecute = false;
                CanEdite = true;
            }
        }
    }
}
