/*
 * Loads and shows the signed-in user's accounts. It offers commands to reload them, add an
 * account, toggle whether account numbers and balances are visible, and show a notice. The
 * constructor queues GetAccountForCurrentUser on the main thread. That method calls the server
 * with the Session token and user id and reports its state through WaitData, LoadDataFaild and
 * LoadingFaildText. RatacherCompte fetches the account types and opens AddAccountViewStape1 inside
 * HomePage. CanExecute is true while an action runs and gates all five commands through their
 * !CanExecute predicate.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace NorvoNix
{
    public class MyAccountsViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Replaced as a whole on each load, so the setter's notification is what refreshes a bound
        /// list.
        /// </summary>
        private ObservableCollection<Account> userAccountList;
        private ObservableCollection<AccountType> accountType;
        private bool canExecute;
        /// <summary>
        /// True only while GetAccountForCurrentUser is waiting for the server.
        /// </summary>
        private bool waitData;
        /// <summary>
        /// True when the load failed or returned no accounts; LoadingFaildText then holds the
        /// reason.
        /// </summary>
        private bool loadDataFaild;
        private string loadingFaildText;
        public MyAccountsViewModel()
        {
            // The load is queued with BeginInvokeOnMainThread rather than awaited, since a
            // constructor cannot await. The property changes it raises then come from the main
            // thread.
            Device.BeginInvokeOnMainThread(async () => { await GetAccountForCurrentUser(); });
            ReloadAccountCommand = new Command(async () => { await GetAccountForCurrentUser(); }, () => !CanExecute);
            MoerInfoCommand = new Command(async () => { await GetMoreInfoAboutAccount(); }, () => !CanExecute);
            RatacherCompteCommand = new Command(async () => { await RatacherCompte(); }, () => !CanExecute);
            // ShowAccountBalanceCommand runs ShowHideAccountNumber, and
            // ShowAccountNumberUserCommand runs ShowHideBalance.
            ShowAccountBalanceCommand = new Command(async () => { await ShowHideAccountNumber(); }, () => !CanExecute);
            ShowAccountNumberUserCommand = new Command(async () => { await ShowHideBalance(); }, () => !CanExecute);

        }

        public ObservableCollection<Account> UserAccountList
        {
            get { return userAccountList; }
            set
            {
                userAccountList = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<AccountType> AccountType
        {
            get { return accountType; }
            set
            {
                accountType = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// The setter makes all five commands re-query !CanExecute, so true disables them and false
        /// re-enables them.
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
                ReloadAccountCommand.ChangeCanExecute();
                ShowAccountBalanceCommand.ChangeCanExecute();
                ShowAccountNumberUserCommand.ChangeCanExecute();
                MoerInfoCommand.ChangeCanExecute();
                RatacherCompteCommand.ChangeCanExecute();
            }
        }
        public bool WaitData
        {
            get
            {
                return waitData;
            }
            set
            {
                waitData = value;
                OnPropertyChanged();
            }
        }
        public bool LoadDataFaild
        {
            get
            {
                return loadDataFaild;
            }
            set
            {
                loadDataFaild = value;
                OnPropertyChanged();
            }
        }
        public string LoadingFaildText
        {
            get
            {
                return loadingFaildText;
            }
            set
            {
                loadingFaildText = value;
                OnPropertyChanged();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command ReloadAccountCommand { get; }
        public Command MoerInfoCommand { get; }
        public Command RatacherCompteCommand { get; }
        public Command ShowAccountBalanceCommand { get; }
        public Command ShowAccountNumberUserCommand { get; }
        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

    

        /// <summary>
        /// Shows a fixed informational popup; the commands stay disabled until the user closes it.
        /// </summary>
        private async Task GetMoreInfoAboutAccount()
        {
            CanExecute = true;
            var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Work, "Coming soon functionality ", DynamicPopUpViewModel.EnumInputType.Ok);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
            await popup1.PopupClosedTask;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
            CanExecute = false;
        }
        /// <summary>
        /// Requests the account types without an Authorization header. On success it deserializes
        /// the Response Data into AccountType and opens HomePage hosting AddAccountViewStape1 with
        /// that list. An empty Data string and a non-success status both show the
        /// ErrorGetAccountType popup. Every branch, the catch included, sets CanExecute back to
        /// false.
        /// </summary>
        async Task RatacherCompte()
        {
            try
            {
                CanExecute = true;
                string uri = new ApiParameter().ServeurName + "/Accounts/GetAccoutType";
                using var httpClient = new HttpClient();
                var content = new StringContent("");
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                httpClient.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                using var response = await httpClient.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var res = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync()).Data.ToString();

                    if (!string.IsNullOrEmpty(res))
                    {
                        AccountType = new ObservableCollection<AccountType>();
                        AccountType = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<AccountType>>(res);
                        App.Current.MainPage = new HomePage(new AddAccountViewStape1(AccountType));
                        CanExecute = false;
                    }
                    else
                    {
                        var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, NorvoNix.Resources.AppResource.ErrorGetAccountType, DynamicPopUpViewModel.EnumInputType.Ok);
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
                        await popup1.PopupClosedTask;
                        await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                        CanExecute = false;
                    }

                }
                else
                {
                    var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, NorvoNix.Resources.AppResource.ErrorGetAccountType, DynamicPopUpViewModel.EnumInputType.Ok);
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
                    await popup1.PopupClosedTask;
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                    CanExecute = false;
                }
            }
            catch (Exception ex)
            {

                var popup1 = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup1);
                await popup1.PopupClosedTask;
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(true);
                CanExecute = false;
            }


        }
        /// <summary>
        /// Sends a GET with a Bearer header holding Session.Token and passes the user id in the
        /// query string; both are set by a successful login. This method never touches CanExecute.
        /// Progress is reported only through the three state properties, with WaitData set first
        /// and cleared on every outcome.
        /// </summary>
        public async Task GetAccountForCurrentUser()
        {
            try
            {
                WaitData = true;
                string uri = new ApiParameter().ServeurName + "/Accounts/ListAccout";
                using var httpClient = new HttpClient();

                var content = new StringContent("");
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");
                httpClient.DefaultRequestHeaders.Accept.Add(
                    new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer",Session.Token);

                
                // Example: with a UserId of 42 the request goes to ServeurName +
                // "/Accounts/ListAccout?UserId=42".
                using var response = await httpClient.GetAsync(uri + "?UserId=" + Session.UserId);

                if (response.IsSuccessStatusCode)
                {
                    // The envelope's Data is turned back into a JSON string and then parsed as the
                    // account list.
                    var res = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync()).Data.ToString();
                   UserAccountList = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<Account>>(res);
                    // An empty list is treated like a failed load: LoadDataFaild is set together
                    // with the no-content text.
                    if(this.UserAccountList.Count==0)
                    {
                        LoadingFaildText = NorvoNix.Resources.AppResource.PasDeContenue;
                        WaitData = false;
                        LoadDataFaild = true;
                    }
                    else
                    {
                        WaitData = false;
                        LoadDataFaild = false;
                        LoadingFaildText = NorvoNix.Resources.AppResource.Contenue;
                    }

                }
                else
                {
                    // A non-success status reports the retrieval-failure text; exceptions below
                    // report their own message instead.
                    LoadingFaildText = NorvoNix.Resources.AppResource.EchecRecuperationContenue;
                    LoadDataFaild = true;
                    WaitData = false;
                }
            }
            catch (Exception ex)
            {
                LoadingFaildText = ex.Message;
                LoadDataFaild = true;
                WaitData = false;
            }
        }
        /// <summary>
        /// Both visibility flags start true with the "visibility_off" icon; each toggle below flips
        /// a flag and picks the matching icon.
        /// </summary>
        string showAccountNumberImage = "baseline_visibility_off_white_24.xml";
        bool showBalance = true;
        bool showAccountNumber = true;

        string showBalanceImage = "baseline_visibility_off_white_24.xml";

        public bool ShowBalance
        {
            get { return showBalance; }
            set
            {
                showBalance = value;
                OnPropertyChanged();
            }
        }

        public bool ShowAccountNumber
        {
            get { return showAccountNumber; }
            set
            {
                showAccountNumber = value;
                OnPropertyChanged();
            }
        }
        public string ShowAccountNumberImage
        {
            get { return showAccountNumberImage; }
            set
            {
                showAccountNumberImage = value;
                OnPropertyChanged();
            }
        }
        public string ShowBalanceImage
        {
            get { return showBalanceImage; }
            set
            {
                showBalanceImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Waits 100 ms, then flips ShowAccountNumber. True becomes false with the "visibility"
        /// icon, and false becomes true with the "visibility_off" icon. CanExecute is raised only
        /// after the delay and is reset in both branches.
        /// </summary>
        private async Task ShowHideAccountNumber()
        {
            await Task.Delay(100);
            CanExecute = true;
            if (!ShowAccountNumber)
            {
                ShowAccountNumber = true;
                ShowAccountNumberImage = "baseline_visibility_off_white_24.xml";
                CanExecute = false;
            }
            else
            {
                ShowAccountNumber = false;
                ShowAccountNumberImage = "baseline_visibility_white_24.xml";
                CanExecute = false;
            }
        }
        /// <summary>
        /// Same toggle for ShowBalance, with the icons named as .png files.
        /// </summary>
        private async Task ShowHideBalance()
        {
            await Task.Delay(100);
            CanExecute = true;
            if (!ShowBalance)
            {
                ShowBalance = true;
                ShowBalanceImage = "baseline_visibility_off_white_24.png";
                CanExecute = false;
            }
            else
            {
                ShowBalance = false;
                ShowBalanceImage = "baseline_visibility_white_24.png";
                CanExecute = false;
            }
        }
    }
}
