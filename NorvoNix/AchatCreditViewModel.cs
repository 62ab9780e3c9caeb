/*
 * Runs an airtime purchase screen: it loads the user's accounts from the server and the operator
 * list from static data, checks the entered phone number, amount, operator and account, then makes
 * two server calls. The first POST to /Airetimes/Init returns a transaction, which is shown in a
 * confirmation popup. The code returned by that popup is then posted to /Airetimes/Make together
 * with the transaction id. CanExecute is a shared busy flag: command bodies set it true, and every
 * exit path shows a popup or navigates, then resets it to false, which re-enables all four
 * commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NorvoNix
{
    /// <summary>
    /// Bindable state for the purchase screen; each setter stores the value and raises
    /// PropertyChanged, so bound views refresh on every assignment.
    /// </summary>
    public class AchatCreditViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        private ObservableCollection<Account> userAccountList;
        private ObservableCollection<OperateurMobileMoney> operatorList;
        /// <summary>
        /// Despite its name, true means a command body is running; the commands are enabled only
        /// while it is false.
        /// </summary>
        private bool canExecute;
        private bool haveAccount;
        private string montant;
        private String telephone;
        private Account selectedAccount;
        private OperateurMobileMoney selectedOperator = null;

        /// <summary>
        /// Starts false; ReloadOperateur raises it only around the operator list assignment.
        /// </summary>
        private bool haveOperator = false;

        public AchatCreditViewModel()
        {
            // Both loads are posted to the main thread without being awaited, so the constructor
            // returns at once and the lists fill in later.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await GetAccountForCurrentUser();
            });
            Device.BeginInvokeOnMainThread(async () =>
            {
                await ReloadOperateur();
            });

            // Each command's can-execute predicate is !CanExecute, so all four are disabled
            // together while any command body runs.
            ReloadAccountCommand = new Command(async () => await GetAccountForCurrentUser(), () => !CanExecute);
            ReloadOperateurCommand = new Command(async () => await ReloadOperateur(), () => !CanExecute);
            EnvoyerCommand = new Command(async () => await AcheterCredit(), () => !CanExecute);
            ChooseAccountCommand = new Command(async () => await ChooseAccount(), () => !CanExecute);


    }

        public ObservableCollection<Account> UserAccountList
        {
            get => userAccountList;
            set
            {
                userAccountList = value;
                OnPropertyChanged(nameof(UserAccountList));
            }
        }


        public ObservableCollection<OperateurMobileMoney> OperatorList
        {
            get => operatorList;
            set
            {
                operatorList = value;
                OnPropertyChanged(nameof(OperatorList));
            }
        }


        /// <summary>
        /// Besides notifying, the setter re-queries all four commands so their enabled state
        /// follows the flag. It is only set from command bodies, so the commands already exist when
        /// it runs.
        /// </summary>
        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged("CanExecute");
                ReloadAccountCommand.ChangeCanExecute();
                ReloadOperateurCommand.ChangeCanExecute();
                EnvoyerCommand.ChangeCanExecute();
                ChooseAccountCommand.ChangeCanExecute();
            }
        }

        public bool HaveAccount
        {
            get { return haveAccount; }
            set
            {
                haveAccount = value;
                OnPropertyChanged(nameof(HaveAccount));
            }
        }


        public string Montant
        {
            get { return montant; }
            set
            {
                montant = value;
                OnPropertyChanged(nameof(Montant));
            }
        }


        public String Telephone
        {
            get => telephone;
            set
            {
                telephone = value;
                OnPropertyChanged(nameof(Telephone));
            }
        }


        /// <summary>
        /// Filled with the first loaded account by GetAccountForCurrentUser; AcheterCredit reads
        /// its grade, provider, number and type as the debit side of the request.
        /// </summary>
        public Account SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                selectedAccount = value;
                OnPropertyChanged(nameof(SelectedAccount));
            }
        }

        public OperateurMobileMoney SelectedOperator
        {
            get => selectedOperator;
            set
            {
                selectedOperator = value;
                OnPropertyChanged("SelectedOperator");
            }
        }

        public bool HaveOperator
        {
            get => haveOperator;
            set
            {
                haveOperator = value;
                OnPropertyChanged(nameof(HaveOperator));
            }
        }


        #region Commands

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public Command ReloadAccountCommand { get; }
        public Command ReloadOperateurCommand { get; }
        public Command EnvoyerCommand { get; }

        public Command ChooseAccountCommand { get; }

        #endregion

        /// <summary>
        /// The caller's member name is the default, but callers here pass names explicitly, so the
        /// default is never used.
        /// </summary>
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "") =>
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        private async Task ReloadOperateur()
        {
            // The short delay makes the method yield before touching bound properties.
            await Task.Delay(5);
            // There is no await between raising and lowering HaveOperator, so the two
            // notifications fire back to back around the list replacement.
            HaveOperator = true;
            OperatorList = DonneesStatiques.GetOperateurTransfereCredit();
            HaveOperator = false;
        }

        private async Task ChooseAccount()
        {
            // Blocks the other commands while the informational popup is open; the popup's result
            // is not used.
            CanExecute = true;
            DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Work, "Coming soon functionality ", DynamicPopUpViewModel.EnumInputType.Ok);
            await PopupNavigation.Instance.PushAsync(popup);
            var result = await popup.PopupClosedTask;
            await PopupNavigation.Instance.PopAllAsync();
            CanExecute = false;
        }

        private async Task AcheterCredit()
        {
            // Raised before validation so no other command can start while the popups below are
            // open.
            CanExecute = true;
            try
            {

                // Checks run in a fixed order: empty phone or amount, missing operator, missing
                // account, phone format, then operator match. The first one that fails shows its
                // message, resets the flag and returns, so later checks assume the earlier ones
                // passed.
                if (String.IsNullOrEmpty(Telephone) || String.IsNullOrEmpty(Montant))
                {
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }

                if (SelectedOperator == null)
                {
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyOperator, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }
                if (SelectedAccount == null)
                {
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyAccount, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }


                if (!EntryValidator.IsValidPhoneNumber(Telephone))
                {
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorPhoneNumber, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }

                // The operator derived from the phone number must equal the selected operator's
                // Abr. This also relies on SelectedOperator being non-null, which the earlier
                // check guarantees.
                if (TraitementFunction.getOperator(Telephone) != SelectedOperator.Abr)
                {
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.PhoneNumberDontMatchOperator, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                    return;
                }

                // The anonymous object's property names become the JSON keys of the Init request.
                // The amount is sent as the raw entered string, and the service code comes from
                // the BANKTOAIRTIME entry of DonneesStatiques.ServiceID.
                var param = new { channelName = SelectedOperator.Abr, serviceCode = DonneesStatiques.ServiceID["BANKTOAIRTIME"], userId = Session.UserId, phoneBeneficiaire = Telephone, amount = Montant, DebitAccountCode = SelectedAccount.GradeId, ProvidersId = SelectedAccount.ProvidersId, DebitAccountNumber = SelectedAccount.AccountNumber, DebitAccountTypeId = SelectedAccount.AccountTypeId, genericKey = "" };

                String url = new ApiParameter().ServeurName + "/Airetimes/Init";

                using HttpClient client = new HttpClient();

                // A fresh HttpClient is built for each call with a JSON body, a JSON Accept header
                // and the session's bearer token. Both requests in this method are set up the same
                // way.
                var content = new StringContent(JsonConvert.SerializeObject(param));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", NorvoNix.Session.Token);
                using var response = await client.PostAsync(new Uri(url), content);
                // A non-success HTTP status is handled at the bottom, where the body is still
                // parsed to show the server's message.
                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();

                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    // Data is turned back into a JSON string so it can be deserialized as a
                    // Transaction. A null Data would throw here and end in the catch popup.
                    var transactionJson = apiResponse.Data.ToString();
                    // HTTP success alone is not enough: the body's Status must also match the
                    // SUCCES entry of APIResponseType, or a generic API failure popup is shown.
                    if (apiResponse.Status.ToString() == DonneesStatiques.APIResponseType["SUCCES"])
                    {

                        if (!String.IsNullOrEmpty(transactionJson))
                        {
                            Transaction transactionInited = JsonConvert.DeserializeObject<Transaction>(transactionJson);
                            // The net amount shown in the confirmation is fees plus amount. For
                            // example, Amount 1000 and FromFees 50 give MontantNet 1050.
                            transactionInited.MontantNet = transactionInited.FromFees + transactionInited.Amount;
                            transactionInited.PhoneBeneficiaire = Telephone;
                            // The phone number is copied onto the transaction so the confirmation
                            // popup can display the beneficiary.
                            EnvoieMobileMoneyPopUp detail = new EnvoieMobileMoneyPopUp(transactionInited);
                            await PopupNavigation.Instance.PushAsync(detail);
                            var result = await detail.PopupClosedTask;
                            // We are done
                            await PopupNavigation.Instance.PopAllAsync();
                            // A null result means the confirmation closed without an answer, so
                            // nothing is sent to Make and the flag is reset in the else branch.
                            if (result != null)
                            {
                                // Cancelling after Init only resets the flag; the transaction
                                // initialised on the server is not followed by a Make call.
                                if (result.Item1 == DynamicPopUpViewModel.EnumOutputType.Cancel)
                                {
                                    CanExecute = false;
                                    return;
                                }


                                // Make identifies the transaction by the Id returned from Init and
                                // sends the code entered in the confirmation popup as Item2.
                                var paramMake = new { orderID = transactionInited.Id, code = result.Item2 };


                                String urlMake = new ApiParameter().ServeurName + "/Airetimes/Make";

                                using HttpClient clientMake = new HttpClient();

                                var contentMake = new StringContent(JsonConvert.SerializeObject(paramMake));
                                contentMake.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                                clientMake.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                clientMake.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", NorvoNix.Session.Token);
                                using var responseMake = await clientMake.PostAsync(new Uri(urlMake), contentMake);
                                if (responseMake.IsSuccessStatusCode)
                                {
                                    var responseStringMake = await responseMake.Content.ReadAsStringAsync();

                                    var apiResponseMake = JsonConvert.DeserializeObject<Response>(responseStringMake);
                                    var dataMake = apiResponseMake.Data.ToString();
                                    // The same two-level check as for Init applies: HTTP success
                                    // and a SUCCES status are both required.
                                    if (apiResponseMake.Status.ToString() == DonneesStatiques.APIResponseType["SUCCES"])
                                    {


                                        DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Success, Resources.AppResource.SuccessTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                                        await PopupNavigation.Instance.PushAsync(popup);
                                        var result1 = await popup.PopupClosedTask;
                                        await PopupNavigation.Instance.PopAllAsync();

                                        // Whether Make reports success or failure, the user is
                                        // sent back to a new HomePage after the popup. Only an
                                        // HTTP-level failure keeps the user on this page.
                                        App.Current.MainPage = new HomePage();
                                        CanExecute = false;
                                    }
                                    else
                                    {
                                        DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.FaildTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                                        await PopupNavigation.Instance.PushAsync(popup);
                                        var result1 = await popup.PopupClosedTask;
                                        await PopupNavigation.Instance.PopAllAsync();

                                        App.Current.MainPage = new HomePage();
                                        CanExecute = false;
                                    }
                                }
                                else
                                {
                                    // On a non-success status the body is still expected to be a
                                    // Response, and its Message is shown as is. A body of another
                                    // shape lands in the catch block.
                                    var responseStringMake = await responseMake.Content.ReadAsStringAsync();
                                    var apiResponseMake = JsonConvert.DeserializeObject<Response>(responseStringMake);
                                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponseMake.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                                    await PopupNavigation.Instance.PushAsync(popup);
                                    var result2 = await popup.PopupClosedTask;
                                    await PopupNavigation.Instance.PopAllAsync();
                                    CanExecute = false;
                                }
                            }
                            else
                            {
                                await PopupNavigation.Instance.PopAllAsync();
                                CanExecute = false;
                            }
                        }
                        else
                        {
                            // Init succeeded but returned empty transaction data, so there is
                            // nothing to confirm.
                            DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorInitTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                            await PopupNavigation.Instance.PushAsync(popup);
                            var result = await popup.PopupClosedTask;
                            await PopupNavigation.Instance.PopAllAsync();
                            CanExecute = false;
                        }
                    }
                    else
                    {
                        DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.CallAPIFaild, DynamicPopUpViewModel.EnumInputType.Ok);
                        await PopupNavigation.Instance.PushAsync(popup);
                        var result = await popup.PopupClosedTask;
                        await PopupNavigation.Instance.PopAllAsync();
                        CanExecute = false;
                    }


                }
                else
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup);
                    var result = await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync();
                    CanExecute = false;
                }

            }
            catch (Exception e)
            {
                // Any exception from the calls, parsing or null data above ends here; its message
                // is shown and the flag is reset so the commands work again.
                DynamicPopUpPage popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, e.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await PopupNavigation.Instance.PushAsync(popup);
                var result = await popup.PopupClosedTask;
                await PopupNavigation.Instance.PopAllAsync();
                CanExecute = false;

            }
        }

        /// <summary>
        /// Get account for current user
        /// </summary>
        /// <returns></returns>
        public async Task GetAccountForCurrentUser()
        {
            try
            {
                // HaveAccount is raised while the request runs and lowered on every exit path
                // below, including the catch block.
                HaveAccount = true;

                String url = new ApiParameter().ServeurName + "/Accounts/ListAccout";

                using HttpClient client = new HttpClient();


                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", NorvoNix.Session.Token);
                // The user id is passed as a query parameter on a GET, with the same JSON Accept
                // header and bearer token as the POST calls.
                using var response = await client.GetAsync(url + "?UserId=" + Session.UserId);

                if (response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();

                    var apiResponse = JsonConvert.DeserializeObject<Response>(responseString);
                    var accountsJson = apiResponse.Data.ToString();

                    // Deserializing the JSON text "null" yields null, and the Count check would
                    // then throw into the catch block, which leaves HaveAccount false.
                    UserAccountList = JsonConvert.DeserializeObject<ObservableCollection<Account>>(accountsJson);

                    if (UserAccountList.Count == 0)
                    {
                        HaveAccount = false;
                        return;

                    }
                    else
                    {
                        HaveAccount = false;
                        // Preselecting the first account means AcheterCredit's account check
                        // passes without the user choosing one. With accounts A and B loaded, A
                        // becomes the debit account.
                        SelectedAccount = UserAccountList[0];
                        return;
                    }

                }
                else
                {
                    // An HTTP failure leaves UserAccountList and SelectedAccount as they were.
                    HaveAccount = false;
                    return;
                }
            }
            catch (Exception)
            {
                HaveAccount = false;
                return;
            }

        }

    }
}
