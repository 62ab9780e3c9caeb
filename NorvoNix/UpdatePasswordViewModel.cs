/*
 * Changes the signed-in user's password. ChangePassword checks that all three fields are filled,
 * that the new password and its confirmation match, and that the new one meets the strength rule.
 * It then posts the old and new passwords with the session's user id. On success the fields are
 * cleared and a success popup is shown; CanExecute blocks the command while the call runs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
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
        /// <summary>
        /// LassPassword holds the current password and is sent as OldPassword.
        /// </summary>
        public string LassPassword { get { return lassPassword; } set { lassPassword = value; OnPropertyChanged(); } }
        public string NewPassword { get { return newPassword; } set { newPassword = value; OnPropertyChanged(); } }
        public string ConfirmPassword { get { return confirmPassword; } set { confirmPassword = value; OnPropertyChanged(); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command ChangePasswordCommand { get; }

        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }


        async Task ChangePassword()
        {
            CanExecute = true;
            try
            {
                if (string.IsNullOrEmpty(LassPassword) || string.IsNullOrEmpty(NewPassword) || string.IsNullOrEmpty(ConfirmPassword))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                // An ordinal, case-sensitive comparison.
                if (NewPassword != ConfirmPassword)
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorPasswordNotMatch);
                    return;
                }
                // At least six characters, with one each of non-alphanumeric, digit, lower-case
                // and upper-case. For example, "Pa$s1x" passes and "Passw0rd" fails because it has
                // no special character.
                if (!EntryValidator.IsValidPassword(NewPassword, length: 6, expectedSpecialCharacter: 1,
                         expectedDigits: 1, expectedLowerCaseLetter: 1, expectedUpperCaseLetter: 1))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorIncorrectPassworrd);
                    return;
                }
                var param = new { UserId = Session.UserId, OldPassword = LassPassword, NewPassword };
                var response = await new ApiParameter().PostAsync("/Authenticate/ChangePassword", param);
                var apiResponse = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                // An error status or an empty Data both count as failure; CallAPIFaild is shown
                // when the server sent no Message.
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(apiResponse.Data?.ToString()))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message ?? Resources.AppResource.CallAPIFaild);
                    return;
                }
                // The fields are cleared only on success, before the popup appears; on any failure
                // the user keeps what they typed.
                LassPassword = NewPassword = ConfirmPassword = null;
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Success, Resources.AppResource.SuccessChangePassword);
            }
            catch (Exception ex)
            {
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                // Reset on every path so the command becomes available again.
                CanExecute = false;
            }
        }
    }
}
