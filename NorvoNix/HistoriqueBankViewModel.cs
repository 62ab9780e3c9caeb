/*
 * Loads the signed-in user's accounts from the server and then the bank history of the chosen
 * account, exposing both as bindable collections plus flags and messages for loading, empty and
 * error states. The constructor schedules the account load on the main thread. A successful load
 * selects the first account and then awaits the history load, so history always follows a fresh
 * account list. Both loads read the server base address and the bearer token from shared session
 * state. Every failure, whether an HTTP error status or any thrown exception, is turned into an
 * empty-state flag and a message rather than escaping.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace NorvoNix
{
    public class HistoriqueBankViewModel : INotifyPropertyChanged
    {

        #region Attributes
        Account selectedAccount;
        ObservableCollection<Account> userAccountList;
        ObservableCollection<HistoriqueBank> userBankHistory;
        /// <summary>
        /// Gates both reload commands in reverse: they can run only while this is false, and
        /// nothing shown here sets it.
        /// </summary>
        bool canExecute;

        /// <summary>
        /// Set to true while the account request runs and back to false on every outcome, so it
        /// acts as a busy flag for the account list.
        /// </summary>
        bool haveAccount;
        /// <summary>
        /// Busy flag for the history request, used the same way HaveAccount is used for accounts.
        /// </summary>
        bool haveHistory;
        bool emptyHistory;
        string getHistoryMessage;
        bool emptyAccountList;
        string getAccountMessage;

        #endregion
        public HistoriqueBankViewModel()
        {

            // The first load is queued rather than awaited, so the constructor returns before any
            // request starts and the commands below already exist when the load runs.
            Device.BeginInvokeOnMainThread(async () => await GetAccountForCurrentUser());

            ReloadAccountCommand = new Command(async () =>
            {
                await this.GetAccountForCurrentUser();
            }, () =>
            {
                return !this.CanExecute;
            });
            ReloadHistoryCommand = new Command(async () =>
            {
                await this.GetBankHistoryCurrentUser();
            }, () =>
            {
                return !this.CanExecute;
            });
            // Has no can-execute predicate, so an account change reloads history even while
            // CanExecute is true.
            CurrentAccountChangeCommand = new Command(async () => await this.GetBankHistoryCurrentUser());
        }

        #region Properties
        public Account SelectedAccount
        {
            get { return this.selectedAccount; }
            set
            {
                this.selectedAccount = value;
                OnPropertyChanged("SelectedAccount");
            }
        }
        public ObservableCollection<Account> UserAccountList
        {
            get { return this.userAccountList; }
            set
            {
                this.userAccountList = value;
                OnPropertyChanged("UserAccountList");
            }
        }
        public ObservableCollection<HistoriqueBank> UserBankHistory
        {
            get { return this.userBankHistory; }
            set
            {
                this.userBankHistory = value;
                OnPropertyChanged("UserBankHistory");
            }
        }
        /// <summary>
        /// The setter calls ChangeCanExecute on both reload commands, so it must not run before the
        /// constructor assigns them; bound buttons then re-query their enabled state.
        /// </summary>
        public bool CanExecute
        {
            get { return this.canExecute; }
            set
            {
                this.canExecute = value;
                OnPropertyChanged("CanExecute");
                this.ReloadAccountCommand.ChangeCanExecute();
                this.ReloadHistoryCommand.ChangeCanExecute();
            }
        }



        public bool HaveAccount
        {
            get { return this.haveAccount; }
            set
            {
                this.haveAccount = value;
                OnPropertyChanged("HaveAccount");
            }
        }
        public bool HaveHistory
        {
            get { return this.haveHistory; }
            set
            {
                this.haveHistory = value;
                OnPropertyChanged("HaveHistory");
            }
        }

        public bool EmptyHistory
        {
            get { return this.emptyHistory; }
            set
            {
                this.emptyHistory = value;
                OnPropertyChanged("EmptyHistory");
            }
        }

        public string GetHistoryMessage
        {
            get { return this.getHistoryMessage; }
            set
            {
                this.getHistoryMessage = value;
                OnPropertyChanged("GetHistoryMessage");
            }
        }

        public bool EmptyAccountList
        {
            get { return this.emptyAccountList; }
            set
            {
                this.emptyAccountList = value;
                OnPropertyChanged("EmptyAccountList");
            }
        }

        public string GetAccountMessage
        {
            get { return this.getAccountMessage; }
            set
            {
                this.getAccountMessage = value;
                OnPropertyChanged("GetAccountMessage");
            }
        }
        #endregion
        #region Evenement

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Commands

        public Command ReloadAccountCommand { get; }
        public Command CurrentAccountChangeCommand { get; }
        public Command ReloadHistoryCommand { get; }

        #region Methodes
        /// <summary>
        /// An empty CallerMemberName default fills in the caller's name; the setters in this class
        /// pass explicit names anyway.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #endregion

        #region Methode
        /// <summary>
        /// The busy flag is raised first and cleared in every branch, including the catch, so the
        /// spinner never stays on after the call ends.
        /// </summary>
        public async Task GetAccountForCurrentUser()
        {
            try
            {
                HaveAccount = true;
                // The user id goes in the query string of a GET request; the request carries no
                // body.
                var url = new ApiParameter().ServeurName + "/Accounts/ListAccout";
                using var client = new HttpClient();
                HttpContent content = new StringContent("");
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                using var response = await client.GetAsync(url + "?UserId=" + Session.UserId);
                if (response.IsSuccessStatusCode)
                {
                    var res = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                    // Data is turned back into JSON text and deserialized again into the typed
                    // list; if Data is null, ToString throws and the catch reports the message.
                    var result = res.Data.ToString();
                    UserAccountList = JsonConvert.DeserializeObject<ObservableCollection<Account>>(result);

                    // An empty list shows the no-content message and skips the history load, so
                    // the selected account and its history keep their previous values.
                    if (UserAccountList.Count == 0)
                    {
                        HaveAccount = false;
                        EmptyAccountList = true;
                        GetAccountMessage = Resources.AppResource.PasDeContenue;
                    }
                    else
                    {
                        HaveAccount = false;
                        EmptyAccountList = false;
                        // Selecting the first account only raises a property change; history is
                        // loaded by the explicit await on the next line, not by the selection
                        // itself.
                        SelectedAccount = UserAccountList[0];
                        await GetBankHistoryCurrentUser();

                    }

                }
                else
                {
                    // A non-success status gives the generic call-failed text, while exceptions
                    // below show their own message.
                    HaveAccount = false;
                    EmptyAccountList = true;
                    GetAccountMessage = Resources.AppResource.CallAPIFaild;
                }
            }
            catch (Exception ex)
            {
                HaveAccount = false;
                EmptyAccountList = true;
                GetAccountMessage = ex.Message;
            }
        }
        /// <summary>
        /// Needs SelectedAccount set; if it is null, the property access throws before HaveHistory
        /// is raised and the catch marks the history empty with the exception text.
        /// </summary>
        public async Task GetBankHistoryCurrentUser()
        {
            try
            {
                // The account type and number identify the source account, and OperationPoint is
                // sent as the fixed value "BOTH".
                var postData = new
                {
                    SourceAccountTypeId = SelectedAccount.AccountTypeId,
                    SourceAccountReference = SelectedAccount.AccountNumber,
                    OperationPoint = "BOTH"
                };
                HaveHistory = true;
                var url = new ApiParameter().ServeurName + "/Accounts/AccoutHistoryFromBank";
                using var client = new HttpClient();
                HttpContent content = new StringContent(JsonConvert.SerializeObject(postData));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                // The request goes as a POST with the JSON body built above; a Uri is built from
                // the string, so a malformed server address throws and lands in the catch.
                using var response = await client.PostAsync(new Uri(url), content);
                if (response.IsSuccessStatusCode)
                {
                    var res = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                    var result = res.Data.ToString();
                    UserBankHistory = JsonConvert.DeserializeObject<ObservableCollection<HistoriqueBank>>(result);

                    if (UserBankHistory.Count == 0)
                    {
                        HaveHistory = false;
                        EmptyHistory = true;
                        GetHistoryMessage = Resources.AppResource.PasDeContenue;
                    }
                    else
                    {
                        // Each entry gets a display colour from its direction code: exactly "C"
                        // gets the first colour, and any other value, including null or lowercase,
                        // gets the second.
                        foreach (var item in UserBankHistory)
                        {
                            if (item.Sens == "C")
                            {
                                item.Color = "#34a853";
                            }
                            else
                            {
                                item.Color = "#772953";
                            }
                        }

                        // The busy flag is cleared only after colouring, so the list appears with
                        // its colours already set.
                        HaveHistory = false;
                        EmptyHistory = false;

                    }



                }
                else
                {
                    HaveHistory = false;
                    EmptyHistory = true;
                    GetHistoryMessage = Resources.AppResource.CallAPIFaild;
                }
            }
            catch (Exception ex)
            {
                HaveHistory = false;
                EmptyHistory = true;
                GetHistoryMessage = ex.Message;
            }
        }
        #endregion
    }
}
