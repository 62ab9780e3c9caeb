/*
 * The first registration step. It collects the phone number and identity document into a new
 * Account and ApplicationUser, checks them, loads the account types and passes all three to
 * RegisterPage2. CanExecute and Edite are set while NextAccount runs, which disables both
 * commands, and finally resets them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NorvoNix.ViewModels
{
    public class Register01ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool canExecute;
        private bool edite = true;
        /// <summary>
        /// Created once per view model and passed on to RegisterPage2 unchanged, so the next step
        /// works on these same objects.
        /// </summary>
        private Account newAccount = new Account();
        private ApplicationUser newApplicationUser = new ApplicationUser();

        public Register01ViewModel()
        {
            NextAccountCommand = new Command(async () => await NextAccount(), () => !CanExecute);
            BackToLoginCommand = new Command(() => App.Current.MainPage = new LoginPage(), () => !CanExecute);
        }

        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged();
                NextAccountCommand.ChangeCanExecute();
                BackToLoginCommand.ChangeCanExecute();
            }
        }
        public bool Edite { get { return edite; } set { edite = value; OnPropertyChanged(); } }
        public Account NewAccount { get { return newAccount; } set { newAccount = value; OnPropertyChanged(); } }
        public ApplicationUser NewApplicationUser { get { return newApplicationUser; } set { newApplicationUser = value; OnPropertyChanged(); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command NextAccountCommand { get; }
        public Command BackToLoginCommand { get; }

        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }


        async Task NextAccount()
        {
            Edite = false;
            CanExecute = true;
            try
            {
                // The phone number, identity type and identity number are all required; the
                // account number and agent code belong to the next step.
                if (string.IsNullOrEmpty(NewAccount.PhoneNumber) || string.IsNullOrEmpty(NewApplicationUser.IdentityType) || string.IsNullOrEmpty(NewApplicationUser.IdentityNumber))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                // The phone must be nine digits starting with 6.
                if (!EntryValidator.IsValidPhoneNumber(NewAccount.PhoneNumber))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorPhoneNumber);
                    return;
                }
                // Fetched here so that a failure keeps the user on this step instead of opening a
                // page with no types.
                var types = await new ApiParameter().GetAccountTypesAsync();
                if (types == null)
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorGetAccountType);
                    return;
                }
                // Replaces the main page with the second step.
                App.Current.MainPage = new RegisterPage2(NewAccount, NewApplicationUser, types);
            }
            catch (Exception ex)
            {
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                // Reset on every path, including the validation returns.
                CanExecute = false;
                Edite = true;
            }
        }
    }
}
