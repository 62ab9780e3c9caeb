/*
 * Runs the second step of adding a bank account. The user types an OTP, and ConfirmAccount posts
 * it together with the account chosen earlier and the session's user id; on success it shows the
 * home page. BackToPreviosPage reloads the account types and returns to the first step. Both
 * commands share the CanExecute flag, which is true while either one runs and disables both, so a
 * second tap cannot start a parallel request.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace NorvoNix
{
    public class AddAccountViewModelStape2 : System.ComponentModel.INotifyPropertyChanged
    {
        private bool canExecute;
        private string otp;
        private Account account;

        public AddAccountViewModelStape2(Account account)
        {
            this.account = account;
            // The can-execute test is inverted: a command is enabled only while CanExecute is
            // false, so CanExecute works as a busy flag.
            ConfirmAccountCommand = new Command(async () => await ConfirmAccount(), () => !CanExecute);
            BackToPreviosPageCommand = new Command(async () => await BackToPreviosPage(), () => !CanExecute);
        }

        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged();
                // A Command caches its enabled state, so without these calls the buttons would not
                // grey out or come back when the flag changes.
                ConfirmAccountCommand.ChangeCanExecute();
                BackToPreviosPageCommand.ChangeCanExecute();
            }
        }
        public string OTP { get { return otp; } set { otp = value; OnPropertyChanged(); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command ConfirmAccountCommand { get; }
        public Command BackToPreviosPageCommand { get; }

        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }


        async Task ConfirmAccount()
        {
            CanExecute = true;
            try
            {
                // An empty OTP is rejected before any request is made.
                if (string.IsNullOrEmpty(OTP))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                // The anonymous object's property names become the JSON keys: AccountNumber,
                // AccountTypeId, UserId and Otp.
                var param = new { account.AccountNumber, account.AccountTypeId, UserId = Session.UserId, Otp = OTP };
                var response = await new ApiParameter().PostAsync("/Accounts/AddBankAccountStepTwo", param);
                // The body is parsed before the status is checked so that the server's Message can
                // be shown on failure. A body that is not JSON throws here and ends in the catch.
                var apiResponse = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                if (!response.IsSuccessStatusCode)
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message);
                    return;
                }
                // A success status alone is not enough: Data must also have non-empty text, or the
                // add counts as failed.
                if (string.IsNullOrEmpty(apiResponse.Data?.ToString()))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.AddAccountFaild);
                    return;
                }
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Success, Resources.AppResource.SuccessAddAccount);
                App.Current.MainPage = new HomePage(null);
            }
            catch (Exception ex)
            {
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                // Runs on every path, including the early returns, so the commands always come
                // back.
                CanExecute = false;
            }
        }

        async Task BackToPreviosPage()
        {
            CanExecute = true;
            try
            {
                // The types are fetched again because the first step needs them. A null result
                // means an error status or an empty Data.
                var types = await new ApiParameter().GetAccountTypesAsync();
                if (types == null)
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorGetAccountType);
                    return;
                }
                App.Current.MainPage = new HomePage(new AddAccountViewStape1(types));
            }
            catch (Exception ex)
            {
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                CanExecute = false;
            }
        }
    }
}
