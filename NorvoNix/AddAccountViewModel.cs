/*
 * Drives the first step of adding a bank account. The user picks an account type by its label and
 * enters an account number; GetOTP maps the label to an AccountType and posts it with the number
 * and user id to /Accounts/AddBankAccountStepOne. If the response carries account data, the main
 * page becomes a HomePage wrapping AddAccountViewStape2 with the returned Account. While the
 * request runs, CanExecute is true, which disables both commands, and CanEdite is false; each exit
 * path sets them back to false and true.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NorvoNix
{
    public class AddAccountViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private bool canExecute;
        private ObservableCollection<AccountType> accountType;
        private Account account;



        private string selectedAccount;
        private string accountNumber;

        /// <summary>
        /// Starts true so the inputs are editable before any request; GetOTP lowers it for the
        /// duration of the call.
        /// </summary>
        private bool canEdite = true;

        /// <summary>
        /// The account types are supplied by the caller and are the only ones GetOTP can match
        /// against.
        /// </summary>
        public AddAccountViewModel(ObservableCollection<AccountType> accountType)
        {

            this.AccountType = accountType;

            NextAccountCommand = new Command(async () => await GetOTP(), () => !CanExecute);
            // Going back replaces the main page with a HomePage built with a null argument, unlike
            // the success path, which passes the step-two view.
            BackToPreviosPageCommand = new Command(() => App.Current.MainPage = new HomePage(null), () => !CanExecute);
        }

        /// <summary>
        /// True means GetOTP is running; the setter re-queries both commands, whose predicate is
        /// !CanExecute. It is only set inside GetOTP, after the constructor has created both
        /// commands.
        /// </summary>
        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged("CanExecute");
                NextAccountCommand.ChangeCanExecute();
                BackToPreviosPageCommand.ChangeCanExecute();
            }
        }

        public ObservableCollection<AccountType> AccountType { get => accountType; set { accountType = value; OnPropertyChanged(nameof(AccountType)); } }



        public bool CanEdite
        {
            get => canEdite;
            set
            {
                canEdite = value;
                OnPropertyChanged(nameof(CanEdite));
            }
        }



        public Account Account
        {
            get => account;
            set
            {
                account = value;
                OnPropertyChanged(nameof(Account));
            }
        }
        /// <summary>
        /// Holds the label of the chosen type, not an AccountType; GetOTP resolves it by comparing
        /// it with each Libelle.
        /// </summary>
        public string SelectedAccount { get => selectedAccount; set { selectedAccount = value; OnPropertyChanged(nameof(SelectedAccount)); } }
        public string AccountNumber
        {
            get { return accountNumber; }
            set
            {
                accountNumber = value;
                OnPropertyChanged(nameof(AccountNumber));
            }
        }


        #region Commands

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public Command NextAccountCommand { get; }
        public Command BackToPreviosPageCommand { get; }

        private async Task GetOTP()
        {
            try
            {
                CanEdite = false;
                CanExecute = true;

                AccountType accountType = null;
                // The loop has no break, so if several types share the label, the last one wins.
                // For example, with labels "A", "B", "B" and SelectedAccount "B", the third item
                // is used; with no match, accountType stays null.
                foreach (AccountType item in AccountType)
                {
                    if (item.Libelle == SelectedAccount)

                    {
                        accountType = item;
                    }
                }

                // A missing number and an unmatched type share the same empty-entry message.
                if (String.IsNullOrEmpty(AccountNumber) || accountType == null)
                {
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    CanEdite = true;
                    return;
                }

                // Only the type's Id is sent, not its label, together with the number and the
                // session user id.
                var param = new { accountTypeId = accountType.Id, accountNumber = AccountNumber, UserId = Session.UserId };


                String url = new ApiParameter().ServeurName + "/Accounts/AddBankAccountStepOne";

                using HttpClient client = new HttpClient();

                var content = new StringContent(JsonConvert.SerializeObject(param));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", NorvoNix.Session.Token);
                using var response = await client.PostAsync(new Uri(url), content);
                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    var accountJson = apiResponse.Data.ToString();
                    // Empty data counts as a failure even when the HTTP status is a success.
                    if (!String.IsNullOrEmpty(accountJson))
                    {
                        Account = new Account();
                        // The deserialized account is stored before navigation and handed to the
                        // step-two view.
                        Account = JsonConvert.DeserializeObject<Account>(accountJson);

                        App.Current.MainPage = new HomePage(new AddAccountViewStape2(Account));
                        CanExecute = false;
                        CanEdite = true;
                    }
                    else
                    {
                        DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.AddAccountFaild, DynamicPopUpViewModel.EnumInputType.Ok);
                        await PopupNavigation.Instance.PushAsync(popup);
                        var result = await popup.PopupClosedTask;
                        await PopupNavigation.Instance.PopAllAsync();
                        CanExecute = false;
                        CanEdite = true;
                        return;
                    }

                }
                else
                {
                    // On a non-success status the body is parsed as a Response so the server's
                    // Message can be shown; parsing failures fall through to the catch block.
                    var responseString = await response.Content.ReadAsStringAsync();
                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    CanEdite = true;
                }

            }
            catch (Exception e)
            {
                // Any exception, from the request, from parsing or from a null collection, shows
                // its message and restores both flags so the form can be retried.
                DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, e.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await PopupNavigation.Instance.PushAsync(popup);
                var result = await popup.PopupClosedTask;
                await PopupNavigation.Instance.PopAllAsync();
                CanExecute = false;
                CanEdite = true;

            }
        }



        #endregion

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
}
