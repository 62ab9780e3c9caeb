using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NorvoNix
{
    public class UpdatePasswordViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool canExecute;
        private string lassPassword;
        private string newPassword;
        private string confirmPassword;

        public UpdatePasswordViewModel()
        {
            ChangePasswordCommand = new Command(async () => await ChangePassword(), () => !CanExecute);
        }

        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged();
                ChangePasswordCommand.ChangeCanExecute();
            }
        }
        public string LassPassword { get { return lassPassword; } set { lassPassword = value; OnPropertyChanged(); } }
        public string NewPassword { get { return newPassword; } set { newPassword = value; OnPropertyChanged(); } }
        public string ConfirmPassword { get { return confirmPassword; } set { confirmPassword = value; OnPropertyChanged(); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command ChangePasswordCommand { get; }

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

        async Task ChangePassword()
        {
            CanExecute = true;
            try
            {
                if (string.IsNullOrEmpty(LassPassword) || string.IsNullOrEmpty(NewPassword) || string.IsNullOrEmpty(ConfirmPassword))
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                if (NewPassword != ConfirmPassword)
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorPasswordNotMatch);
                    return;
                }
                if (!EntryValidator.IsValidPassword(NewPassword, length: 6, expectedSpecialCharacter: 1,
                         expectedDigits: 1, expectedLowerCaseLetter: 1, expectedUpperCaseLetter: 1))
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorIncorrectPassworrd);
                    return;
                }
                var param = new { UserId = Session.UserId, OldPassword = LassPassword, NewPassword };
                var client = new HttpClient();
                var content = new StringContent(JsonConvert.SerializeObject(param));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                var response = await client.PostAsync(new Uri(new ApiParameter().ServeurName + "/Authenticate/ChangePassword"), content);
                var obj1 = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(obj1.Data?.ToString()))
                {
                    await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, obj1.Message ?? Resources.AppResource.CallAPIFaild);
                    return;
                }
                LassPassword = NewPassword = ConfirmPassword = null;
                await PopUp(DynamicPopUpViewModel.EnumTitleType.Success, Resources.AppResource.SuccessChangePassword);
            }
            catch (Exception ex)
            {
                await PopUp(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                CanExecute = false;
            }
        }
    }
}
