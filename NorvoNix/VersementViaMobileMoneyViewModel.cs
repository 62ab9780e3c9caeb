/*
 * Runs a deposit from a mobile-money wallet into one of the signed-in user's bank accounts, for a
 * Xamarin.Forms page bound to this view model. The constructor queues two loads on the main
 * thread: the user's accounts come from the server and the operators come from static data. It
 * then builds four commands. All four are gated on the CanExecute busy flag, which an operation
 * sets true while it runs so that every command is disabled. Versement validates the form, posts
 * to /Versement/Init, and shows a detail popup that returns an OTP. It then posts the transaction
 * id and the OTP to /Versement/Make, reports the outcome in popups, and on a completed exchange
 * replaces the main page with a HomePage. Each branch of Versement ends by setting CanExecute back
 * to false so the commands are enabled again.
 */
using NorvoNix.Resources;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NorvoNix
{
    public class VersementViaMobileMoneyViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Busy flag with inverted meaning: true means an operation is running and the commands are
        /// disabled.
        /// </summary>
        private bool canExecute;
        /// <summary>
        /// True while GetAccountForCurrentUser is loading, and set back to false whatever the
        /// result, so it works as a loading indicator rather than as a sign that accounts exist.
        /// </summary>
        private bool haveAccount;
        private String raison;
        /// <summary>
        /// Kept as the raw entry text and sent to the server unparsed, so no numeric check happens
        /// here.
        /// </summary>
        private String montant;
        private String telephone;
        private Account selectedAccount;
        private OperateurMobileMoney selectedOperator;
        /// <summary>
        /// Raised only while ReloadOperateur assigns the operator list, like haveAccount for
        /// accounts.
        /// </summary>
        private bool haveOperator;
        private ObservableCollection<Account> userAccountList;
        private ObservableCollection<OperateurMobileMoney> operatorList;

        public VersementViaMobileMoneyViewModel()
        {
            // BeginInvokeOnMainThread only queues these loads, so the constructor returns before
            // either finishes and the commands below are already assigned when the loads run.
            Device.BeginInvokeOnMainThread(async () => await GetAccountForCurrentUser());
            Device.BeginInvokeOnMainThread(async () => await ReloadOperateur());

            // The CanExecute setter calls ChangeCanExecute on all four commands, so CanExecute
            // must not be assigned before these four lines have run. Each predicate is
            // !CanExecute, so the commands are enabled only while no operation is in progress.
            ReloadAccountCommand = new Command(async () => await GetAccountForCurrentUser(), () => !CanExecute);
            ReloadOperateurCommand = new Command(async () => await ReloadOperateur(), () => !CanExecute);
            EnvoyerCommand = new Command(async () => await Versement(), () => !CanExecute);
            ChooseAccountCommand = new Command(async () => await ChooseAccount(),() => !CanExecute);

        }

        /// <summary>
        /// The whole collection is swapped when accounts reload, not edited in place, so this
        /// setter's notification is what makes bound lists refresh.
        /// </summary>
        public ObservableCollection<Account> UserAccountList
        {
            get => userAccountList;
            set
            {
                userAccountList = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<OperateurMobileMoney> OperatorList
        {
            get => operatorList;
            set
            {
                operatorList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting this raises ChangeCanExecute on each command, so bound buttons re-query
        /// !CanExecute and grey out or come back together.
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
                this.OnPropertyChanged();
                ReloadAccountCommand.ChangeCanExecute();
                ReloadOperateurCommand.ChangeCanExecute();
                EnvoyerCommand.ChangeCanExecute();
                ChooseAccountCommand.ChangeCanExecute();
            }
        }
        public bool HaveAccount
        {
            get
            {
                return haveAccount;
            }
            set
            {
                haveAccount = value;
                this.OnPropertyChanged();
            }
        } 
        /// <summary>
        /// Reason text sent as Reason in the init request. An empty value stops Versement at its
        /// first check.
        /// </summary>
        public string Raison
        {
            get
            {
                return raison;
            }
            set
            {
                raison = value;
                this.OnPropertyChanged();
            }
        }

        public string Montant
        {
            get
            {
                return montant;
            }
            set
            {
                montant = value;
                this.OnPropertyChanged();
            }
        }    
        /// <summary>
        /// Debit phone number. Versement checks it for emptiness, then for format with
        /// EntryValidator, then against the selected operator.
        /// </summary>
        public string Telephone
        {
            get
            {
                return telephone;
            }
            set
            {
                telephone = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigned to the first loaded account by GetAccountForCurrentUser. Its grade, provider,
        /// number, type id and name all feed the deposit request and the confirmation popup.
        /// </summary>
        public Account SelectedAccount
        {
            get
            {
                return selectedAccount;
            }
            set
            {
                selectedAccount = value;
                this.OnPropertyChanged();
            }
        }
        public OperateurMobileMoney SelectedOperator
        {
            get
            {
                return selectedOperator;
            }
            set
            {
                selectedOperator = value;
                this.OnPropertyChanged();
            }
        }
        public bool HaveOperator
        {
            get
            {
                return haveOperator;
            }
            set
            {
                haveOperator = value;
                this.OnPropertyChanged();
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        public Command ReloadAccountCommand { get; }

        public Command ReloadOperateurCommand { get; }

        public Command EnvoyerCommand { get; }

        public Command ChooseAccountCommand { get; }

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so the setters above can
        /// call this without arguments.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Fills OperatorList from DonneesStatiques without any network call. After the awaited
        /// delay there is no further await, so HaveOperator is raised and lowered within the same
        /// synchronous pass.
        /// </summary>
        private async Task ReloadOperateur()
        {
            await Task.Delay(5);
            HaveOperator = true;
            OperatorList = DonneesStatiques.GetOperateurMobileMoney();
            HaveOperator = false;
        }

        /// <summary>
        /// Placeholder action: it only shows an OK popup and keeps the commands disabled until that
        /// popup is closed and the popup stack is cleared.
        /// </summary>
        private async Task ChooseAccount()
        {
            CanExecute = true;
            var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Work, "Coming soon functionality ", DynamicPopUpViewModel.EnumInputType.Ok);
            await PopupNavigation.Instance.PushAsync(popup);
            await popup.PopupClosedTask;
            await PopupNavigation.Instance.PopAllAsync();
            CanExecute = false;
        }

        /// <summary>
        /// Validation runs in a fixed order that later steps depend on. The emptiness of the three
        /// text fields comes first, then the operator, then the account, then the phone format, and
        /// finally the phone-to-operator match. The null check on SelectedOperator must precede the
        /// use of SelectedOperator.Sigle, and the format check must precede getOperator. Each
        /// failed check shows its own message, clears popups, re-enables the commands and returns.
        /// </summary>
        private async Task Versement()
        {

            CanExecute = true;
            try
            {
                // IsNullOrEmpty lets a value of only spaces through, so whitespace passes this
                // check.
                if ((String.IsNullOrEmpty(Telephone)) || (String.IsNullOrEmpty(Montant))|| (String.IsNullOrEmpty(Raison)))
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorEmptyEntry, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }
                if (SelectedOperator == null)
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorEmptyOperator, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }
                if (SelectedAccount == null)
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorEmptyAccount, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }
                if (!EntryValidator.IsValidPhoneNumber(Telephone))
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorPhoneNumber, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }
                // The operator derived from the number by TraitementFunction.getOperator must
                // equal the chosen operator's Sigle. A number that belongs to another operator
                // than the one picked is refused here.
                if (TraitementFunction.getOperator(Telephone) != SelectedOperator.Sigle)
                {
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.PhoneNumberDontMatchOperator, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }

                // Newtonsoft serializes an anonymous object using its member names as written, so
                // the JSON keys keep this exact casing, mixed between MobileMoney and gradeId.
                // Montant goes out as the string typed by the user, and iskitecharged is always
                // sent empty.
                var newVersement = new {
                    MobileMoney = SelectedOperator.Abr,
                    TypeTransaction = DonneesStatiques.ServiceID["WALETTOBANK"],
                    UserId = Session.UserId, PhoneDebit = Telephone, 
                    MontantTransaction = Montant,
                    Reason = Raison,
                    gradeId = SelectedAccount.GradeId, 
                    providersid = SelectedAccount.ProvidersId,  
                    AccountNumber = SelectedAccount.AccountNumber,
                    typeaccountId = SelectedAccount.AccountTypeId,
                    iskitecharged="" };

                // A new HttpClient is created per request and disposed when the method exits,
                // through the using declaration. The session's bearer token authorizes the call.
                var urlInit = new ApiParameter().ServeurName + "/Versement/Init";
                using var client = new HttpClient();
                HttpContent content = new StringContent(JsonConvert.SerializeObject(newVersement));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                using var responseInit = await client.PostAsync(new Uri(urlInit), content);
                // Holds the Data part of the init response as a JSON string, which is deserialized
                // below into a Transaction.
                var transactionInfo = "";
                if (responseInit.IsSuccessStatusCode)
                {
                    var responseString = await responseInit.Content.ReadAsStringAsync();
                    // The body is a Response envelope. An HTTP success alone is not enough: its
                    // Status, as a string, must also equal the SUCCES entry of APIResponseType.
                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    transactionInfo = apiResponse.Data.ToString();
                    if (apiResponse.Status.ToString() == DonneesStatiques.APIResponseType["SUCCES"])
                    {
                        // An empty Data string under a success status is treated as a failed init
                        // and reported with ErrorInitTransaction.
                        if (!String.IsNullOrEmpty(transactionInfo))
                        {
                            Transaction transactionInited = JsonConvert.DeserializeObject<Transaction>(transactionInfo);
                            // Total shown to the user is fees plus amount. For example, Amount
                            // 5000 with FromFees 100 gives MontantNet 5100.
                            transactionInited.MontantNet = transactionInited.FromFees + transactionInited.Amount;
                            // The beneficiary field of the popup shows the target account's name,
                            // since the money goes to a bank account and not to a phone.
                            transactionInited.PhoneBeneficiaire = SelectedAccount.AccountName;
                            var detail = new EnvoieMobileMoneyPopUp(transactionInited);

                            await PopupNavigation.Instance.PushAsync(detail);

                            // The detail popup completes with a tuple. Item1 reports whether the
                            // user cancelled, and Item2 carries the OTP typed in for the Make
                            // call.
                            Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string> result = await detail.PopupClosedTask;
                            await PopupNavigation.Instance.PopAllAsync();

                            // A null result is handled like a silent abort: the popups are cleared
                            // and the commands re-enabled without any message.
                            if (result != null)
                            {

                                if (result.Item1 == DynamicPopUpViewModel.EnumOutputType.Cancel)
                                {
                                    CanExecute = false;
                                    return;
                                }
                                // The confirmation step sends only the id the server assigned at
                                // init and the user's OTP. The amount, account and phone are not
                                // sent again.
                                var sendTransaction = new
                                {
                                    TransactionId = transactionInited.Id,
                                    OtpConfirmation = result.Item2
                                };
                                // This second request uses the same headers and the same
                                // per-request client pattern as the init call.
                                var urlMake = new ApiParameter().ServeurName + "/Versement/Make";
                                using var client2 = new HttpClient();
                                HttpContent content2 = new StringContent(JsonConvert.SerializeObject(sendTransaction));
                                content2.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                                client2.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                client2.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                                using var responseMake = await client2.PostAsync(new Uri(urlMake), content2);
                                if (responseMake.IsSuccessStatusCode)
                                {
                                    var responseStringMake = await responseMake.Content.ReadAsStringAsync();
                                    var apiResponseMake = JsonConvert.DeserializeObject<Response>(responseStringMake);
                                    var responseTransaction = apiResponseMake.Data.ToString();
                                    if (apiResponseMake.Status.ToString() == DonneesStatiques.APIResponseType["SUCCES"])
                                    {
                                        // An operator whose Abr is exactly "OM" gets the
                                        // SuccessVersementOM message. Any other abbreviation gets
                                        // SuccessVersementMOMO.
                                        if(SelectedOperator.Abr== "OM")
                                        {
                                            var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Success, AppResource.SuccessVersementOM, DynamicPopUpViewModel.EnumInputType.Ok);
                                            await PopupNavigation.Instance.PushAsync(popup);
                                            await popup.PopupClosedTask;
                                            await PopupNavigation.Instance.PopAllAsync();
                                        }
                                        else
                                        {
                                            var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Success, AppResource.SuccessVersementMOMO, DynamicPopUpViewModel.EnumInputType.Ok);
                                            await PopupNavigation.Instance.PushAsync(popup);
                                            await popup.PopupClosedTask;
                                            await PopupNavigation.Instance.PopAllAsync();
                                        }
                                        // Replacing MainPage with a new HomePage drops the current
                                        // navigation stack, this page included, so the form is not
                                        // shown again after the deposit is confirmed.
                                        Application.Current.MainPage = new HomePage(null);
                                        CanExecute = false;
                                        return;
                                    }
                                    else
                                    {
                                        // A non-success Status from Make also ends on the home
                                        // page. Only an HTTP-level failure of Make, handled below,
                                        // leaves the user on this form.
                                        var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.FaildTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                                        await PopupNavigation.Instance.PushAsync(popup);
                                        await popup.PopupClosedTask;
                                        await PopupNavigation.Instance.PopAllAsync();
                                        Application.Current.MainPage = new HomePage(null);
                                        CanExecute = false;
                                        return;
                                    }
                                  
                                }
                                else
                                {
                                    // On an HTTP error status, the body is still parsed as a
                                    // Response and its Message is shown as the error text.
                                    var responseStringMake = await responseMake.Content.ReadAsStringAsync();
                                    var apiResponseMake = JsonConvert.DeserializeObject<Response>(responseStringMake);
                                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponseMake.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                                    await PopupNavigation.Instance.PushAsync(popup);
                                    await popup.PopupClosedTask;
                                    await PopupNavigation.Instance.PopAllAsync();
                                    CanExecute = false;
                                    return;
                                }
                            }
                            else
                            {
                                await PopupNavigation.Instance.PopAllAsync();
                                CanExecute = false;
                                return;
                            }
                        }
                        else
                        {
                            var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorInitTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                            await PopupNavigation.Instance.PushAsync(popup);
                            await popup.PopupClosedTask;
                            await PopupNavigation.Instance.PopAllAsync();
                            CanExecute = false;
                            return;
                        }
                    }
                    else
                    {
                        // Reached when init returned HTTP success but its Status was not SUCCES. A
                        // generic CallAPIFaild message is shown instead of the server's text.
                        var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.CallAPIFaild, DynamicPopUpViewModel.EnumInputType.Ok);
                        await PopupNavigation.Instance.PushAsync(popup);
                        await popup.PopupClosedTask;
                        await PopupNavigation.Instance.PopAllAsync();
                        CanExecute = false;
                        return;
                    }

                }
                else
                {
                    // An HTTP error from init is handled like the Make error above: the server's
                    // Message is shown and the user stays on the form.
                    var responseString = await responseInit.Content.ReadAsStringAsync();
                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                var popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await PopupNavigation.Instance.PushAsync(popup);
                await popup.PopupClosedTask;
                await PopupNavigation.Instance.PopAllAsync();
                CanExecute = false;
            }
        }

        /// <summary>
        /// Public so the page can also trigger it; ReloadAccountCommand calls it too. It fetches
        /// the user's accounts with a GET request and selects the first one.
        /// </summary>
        public async Task GetAccountForCurrentUser()
        {
            try
            {
                HaveAccount = true;
                // The path and the UserId query parameter are built by plain string concatenation,
                // with no URL encoding of the id.
                var url = new ApiParameter().ServeurName + "/Accounts/ListAccout";
                using var client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                using var responseFindAccount = await client.GetAsync(url + "?UserId=" + Session.UserId);
                if (responseFindAccount.IsSuccessStatusCode)
                {
                    var responseString = await responseFindAccount.Content.ReadAsStringAsync();
                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    String accountListString = apiResponse.Data.ToString();
                    // The envelope's Data is turned back into JSON text and deserialized as the
                    // account list, which replaces the previous collection.
                    UserAccountList = JsonConvert.DeserializeObject<ObservableCollection<Account>>(accountListString);
                    // With an empty list no account is selected, so any account chosen before a
                    // reload stays as SelectedAccount.
                    if(UserAccountList.Count == 0)
                    {
                        HaveAccount = false;
                        return;
                    }
                    HaveAccount = false;
                    SelectedAccount = UserAccountList[0];
                }
                else
                {
                    // On an HTTP error status the previous list and selection are kept; only the
                    // loading flag is lowered.
                    HaveAccount = false;
                }
             
            }
            catch (Exception)
            {
                // Every exception is swallowed, leaving the list as it was. The user gets no popup
                // here, unlike in Versement.
                HaveAccount = false;
            }
        }

    }
}
