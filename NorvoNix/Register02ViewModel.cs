/*
 * The second registration step. It takes the Account and ApplicationUser from step one plus the
 * server's account types, matches the typed TypeCompte to a type, and posts the phone, identity,
 * type id, account number and agent code to Register. On success the text of the server's Data is
 * shown as the message and the login page opens. The back command opens a new RegisterPage1.
 * CanExecute blocks both commands while the request runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace NorvoNix.ViewModels
{
    public class Register02ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool canExecute;
        private string typeCompte;
        private ObservableCollection<AccountType> accountType;

        public Register02ViewModel(Account account, ApplicationUser applicationUser, ObservableCollection<AccountType> accountType)
        {
            NewAccount = account;
            NewApplicationUser = applicationUser;
            this.accountType = accountType;
            NextAccountCommand = new Command(async () => await Register(), () => !CanExecute);
            BackToPreviosPageCommand = new Command(() => App.Current.MainPage = new RegisterPage1(), () => !CanExecute);
        }

        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged();
                NextAccountCommand.ChangeCanExecute();
                BackToPreviosPageCommand.ChangeCanExecute();
            }
        }
        public Account NewAccount { get; }
        public ApplicationUser NewApplicationUser { get; }
        public string TypeCompte { get { return typeCompte; } set { typeCompte = value; OnPropertyChanged(); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command NextAccountCommand { get; }
        public Command BackToPreviosPageCommand { get; }

        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }


        async Task Register()
        {
            CanExecute = true;
            try
            {
                // An exact, case-sensitive match on Libelle; if two types share a label, the last
                // one wins. A TypeCompte with no match gives null and is reported as an empty
                // entry.
                var type = accountType.LastOrDefault(t => t.Libelle == TypeCompte);
                // The phone and identity fields were checked in step one and are not checked again
                // here.
                if (type == null || string.IsNullOrEmpty(NewAccount.AccountNumber) || string.IsNullOrEmpty(NewApplicationUser.AgentCode))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                // The property names become the JSON keys; the phone is sent as Phone.
                var param = new
                {
                    Phone = NewAccount.PhoneNumber,
                    NewApplicationUser.IdentityType,
                    NewApplicationUser.IdentityNumber,
                    AccountTypeId = type.Id,
                    NewAccount.AccountNumber,
                    NewApplicationUser.AgentCode
                };
                var response = await new ApiParameter().PostAsync("/Authenticate/Register", param);
                var apiResponse = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                // On an error status the server's own Message is shown.
                if (!response.IsSuccessStatusCode)
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message);
                    return;
                }
                // A success status with empty Data still counts as a failed call.
                if (string.IsNullOrEmpty(apiResponse.Data?.ToString()))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.CallAPIFaild);
                    return;
                }
                // The text of Data is itself the success message shown to the user.
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Success, apiResponse.Data.ToString());
                App.Current.MainPage = new LoginPage();
            }
            catch (Exception ex)
            {
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                // Runs on every path so the commands always come back.
                CanExecute = false;
            }
        }
    }
}
