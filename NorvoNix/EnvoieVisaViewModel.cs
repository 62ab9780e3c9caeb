/*
 * Backs a Visa card send screen. It holds an amount, a card number and a reason, and loads the
 * current user's accounts from the server. The send and choose-account commands only show an
 * informational popup, wrapped in the same busy flag that disables all three commands while it is
 * open. The account load runs once on construction and again through ReloadAccountCommand. It
 * raises HaveAccount while it runs and replaces UserAccountList when it succeeds.
 */
using NorvoNix.Resources;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace NorvoNix
{
    public class EnvoieVisaViewModel : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Replaced as a whole by GetAccountForCurrentUser from the server's Data payload.
        /// </summary>
        private ObservableCollection<Account> userAccountList;
        private ObservableCollection<OperateurMobileMoney> operatorList;

        private string raison;


        /// <summary>
        /// Busy flag: true while ChooseAccount or Envoyer is showing its popup, and every command's
        /// predicate is its negation.
        /// </summary>
        private bool canExecute = false;
        /// <summary>
        /// True only while the account request runs; every outcome clears it.
        /// </summary>
        private bool haveAccount = false;

        private string montant;
        private string numeroCarte;

        /// <summary>
        /// Holds a string rather than an Account, so it cannot be bound directly to an item of
        /// UserAccountList.
        /// </summary>
        private string selectedAccount;

        #region UserAccountList
        public ObservableCollection<Account> UserAccountList
        {
            get { return userAccountList; }
            set
            {
                userAccountList = value;
                OnPropertyChanged("UserAccountList");
            }
        }
        #endregion UserAccountList

        #region OperatorList
        public ObservableCollection<OperateurMobileMoney> OperatorList
        {
            get { return operatorList; }
            set
            {
                operatorList = value;
                OnPropertyChanged("OperatorList");
            }
        }
        #endregion OperatorList
        #region Raison
        public string Raison
        {
            get { return raison; }
            set
            {
                raison = value;
                OnPropertyChanged("Raison");
            }
        }
        #endregion Raison

        #region CanExecute
        /// <summary>
        /// The setter refreshes the three commands so that bound buttons re-query !CanExecute.
        /// Because it dereferences them, it works only after construction.
        /// </summary>
        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged("CanExecute");

                ReloadAccountCommand.ChangeCanExecute();
                EnvoyerCommand.ChangeCanExecute();
                ChooseAccountCommand.ChangeCanExecute();
            }
        }
        #endregion CanExecute

        #region HaveAccount
        public bool HaveAccount
        {
            get { return haveAccount; }
            set
            {
                haveAccount = value;
                OnPropertyChanged("HaveAccount");
            }
        }
        #endregion HaveAccount

        #region Montant
        public string Montant
        {
            get { return montant; }
            set
            {
                montant = value;
                OnPropertyChanged("Montant");
            }
        }
        #endregion Montant

        #region NumeroCarte
        public string NumeroCarte
        {
            get { return numeroCarte; }
            set
            {
                numeroCarte = value;
                OnPropertyChanged("NumeroCarte");
            }
        }
        #endregion NumeroCarte

        #region SelectedAccount
        public string SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                selectedAccount = value;
                OnPropertyChanged("SelectedAccount");
            }
        }
        #endregion SelectedAccount


        #region Command
        public Xamarin.Forms.Command ReloadAccountCommand { get; }
        public Xamarin.Forms.Command EnvoyerCommand { get; }
        public Xamarin.Forms.Command ChooseAccountCommand { get; }
        #endregion Command
        #endregion Properties

        #region Default Constructor


        public EnvoieVisaViewModel()
        {
            // Runs on the main thread and is not awaited, so accounts arrive after construction.
            // The load does not set CanExecute.
            Device.BeginInvokeOnMainThread(async () => await GetAccountForCurrentUser());

            // All three commands share the !CanExecute predicate, so one running operation
            // disables the others.
            ReloadAccountCommand = new Command(async () => await GetAccountForCurrentUser(), () => !CanExecute);
            EnvoyerCommand = new Command(async () => await Envoyer(), () => !CanExecute);
            ChooseAccountCommand = new Command(async () => await ChooseAccount(), () => !CanExecute);
        }

        #endregion Default Constructor

        #region Default Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass their names explicitly, so the CallerMemberName default is not used.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #endregion Default Events

        #region Command Methode
        /// <summary>
        /// Holds the busy flag until the user closes the informational popup.
        /// </summary>
        private async Task ChooseAccount()
        {

            CanExecute = true;
            DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Work, "Coming soon functionality ", DynamicPopUpViewModel.EnumInputType.Ok);
            await PopupNavigation.Instance.PushAsync(popup, true);
            await popup.PopupClosedTask;
            await PopupNavigation.Instance.PopAllAsync(true);
            CanExecute = false;
        }


        /// <summary>
        /// Shows the same informational popup, with no validation and no request; Montant,
        /// NumeroCarte and Raison are not read.
        /// </summary>
        private async Task Envoyer()
        {
            CanExecute = true;
            DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Work, "Coming soon functionality ", DynamicPopUpViewModel.EnumInputType.Ok);
            await PopupNavigation.Instance.PushAsync(popup, true);
            await popup.PopupClosedTask;
            await PopupNavigation.Instance.PopAllAsync(true);
            CanExecute = false;
        }
        #endregion Command Methode

        #region Non Command Methode
        /// <summary>
        /// Sends a GET with the current UserId and a bearer token and replaces UserAccountList with
        /// the parsed Data. Unlike a selection-setting load, it leaves SelectedAccount untouched.
        /// </summary>
        public async Task GetAccountForCurrentUser()
        {
            try
            {
                HaveAccount = true;
                string url = new ApiParameter().ServeurName + "/Accounts/ListAccout";
                using (var handlerCurrentClient = new HttpClient())
                {
                    HttpContent contentPost = new StringContent("");
                    contentPost.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    handlerCurrentClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    //Entete http, info user
                    handlerCurrentClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                    // The request is a GET, so no request body is sent with it.
                    HttpResponseMessage response = await handlerCurrentClient.GetAsync(url + "?UserId=" + Session.UserId);
                    if (response.IsSuccessStatusCode)
                    {
                        var contentFromResponse = await response.Content.ReadAsStringAsync();
                        Response apiResponse = JsonConvert.DeserializeObject<Response>(contentFromResponse);


                        string apiResult = apiResponse.Data.ToString();
                        // If Data is null, ToString throws, or if it parses to null, Count throws,
                        // and either case ends in the catch.
                        UserAccountList = JsonConvert.DeserializeObject<ObservableCollection<Account>>(apiResult);

                        // Both branches clear HaveAccount, so an empty list and a filled list end
                        // in the same flag state.
                        if (UserAccountList.Count == 0)
                        {
                            HaveAccount = false;
                        }
                        else
                        {
                            HaveAccount = false;
                        }
                    }
                    else
                    {
                        HaveAccount = false;
                    }
                }
            }
            catch (Exception ex)
            {

                // Any failure leaves UserAccountList as it was and only clears the loading flag.
                HaveAccount = false;
            }
        }

        #endregion Non Command Methode
    }
}
