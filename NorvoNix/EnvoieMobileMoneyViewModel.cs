/*
 * Backs a mobile money send screen. It loads the current user's accounts from the server and a
 * static operator list, holds the typed phone number, amount and reason, and runs a two-step
 * transfer. Envoyer checks the input, then posts it to /Retrait/Init to get a priced transaction
 * and shows that transaction in a confirmation popup. If the user confirms, it posts the
 * transaction id and the popup's text to /Retrait/Make. CanExecute is a busy flag shared by all
 * four commands. ChooseAccount and Envoyer set it true on entry and false when they finish, which
 * greys out every bound button in between.
 */
using NorvoNix.Resources;
using System;
using System.ComponentModel;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace NorvoNix
{
    public class EnvoieMobileMoneyViewModel : INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Replaced as a whole by GetAccountForCurrentUser with the server's Data payload; never
        /// edited in place here.
        /// </summary>
        private ObservableCollection<Account> userAccountList;
        /// <summary>
        /// Replaced on every ReloadOperateur with the list from
        /// DonneesStatiques.GetOperateurMobileMoney().
        /// </summary>
        private ObservableCollection<OperateurMobileMoney> operatorList;

        /// <summary>
        /// Busy flag: true while ChooseAccount or Envoyer runs, and each command's predicate is its
        /// negation.
        /// </summary>
        private bool canExecute = false;
        /// <summary>
        /// True only while the account request is running; every outcome of
        /// GetAccountForCurrentUser clears it.
        /// </summary>
        private bool haveAccount = false;

        /// <summary>
        /// Montant, Telephone and Raison hold raw entry text; Envoyer only checks that they are
        /// non-empty, and Montant is sent to the server as a string without parsing.
        /// </summary>
        private string montant;
        private string telephone;
        private string raison;

        /// <summary>
        /// Defaults to the first loaded account; Envoyer reads its GradeId, ProvidersId,
        /// AccountNumber and AccountTypeId into the Init payload.
        /// </summary>
        private Account selectedAccount;
        /// <summary>
        /// Envoyer sends its Abr as CurrencyIso, and its Sigle must equal the operator that
        /// TraitementFunction.getOperator derives from Telephone.
        /// </summary>
        private OperateurMobileMoney selectedOperator;
        /// <summary>
        /// True only during ReloadOperateur, around the list replacement.
        /// </summary>
        private bool haveOperator;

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

        #region CanExecute
        /// <summary>
        /// The setter dereferences all four commands, so it works only after the constructor has
        /// assigned them.
        /// </summary>
        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged("CanExecute");

                // Calling ChangeCanExecute makes bound controls re-query their !CanExecute
                // predicate, so buttons disable as soon as an operation starts and re-enable when
                // it resets the flag.
                ReloadAccountCommand.ChangeCanExecute();
                ReloadOperateurCommand.ChangeCanExecute();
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

        #region Telephone
        public string Telephone
        {
            get { return telephone; }
            set
            {
                telephone = value;
                OnPropertyChanged("Telephone");
            }
        }
        #endregion Telephone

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

        #region SelectedAccount
        public Account SelectedAccount
        {
            get { return selectedAccount; }
            set
            {
                selectedAccount = value;
                OnPropertyChanged("SelectedAccount");
            }
        }
        #endregion SelectedAccount

        #region SelectedOperator
        public OperateurMobileMoney SelectedOperator
        {
            get { return selectedOperator; }
            set
            {
                selectedOperator = value;
                OnPropertyChanged("SelectedOperator");
            }
        }
        #endregion SelectedOperator

        #region HaveOperator
        public bool HaveOperator
        {
            get { return haveOperator; }
            set
            {
                haveOperator = value;
                OnPropertyChanged("HaveOperator");
            }
        }
        #endregion HaveOperator

        #region Command
        /// <summary>
        /// Each command here that the constructor creates is enabled only while CanExecute is
        /// false.
        /// </summary>
        public Xamarin.Forms.Command ReloadAccountCommand { get; }
        public Xamarin.Forms.Command CurrentItemChangedCommand { get; }

        public Xamarin.Forms.Command ReloadOperateurCommand { get; }
        public Xamarin.Forms.Command EnvoyerCommand { get; }
        public Xamarin.Forms.Command ChooseAccountCommand { get; }
        #endregion Command        
        #endregion Properties  

        #region Default Constructor

        /// <summary>
        /// The two loads are posted to the main thread and are not awaited, so the constructor returns
        /// before the lists are filled. They only touch list, selection and flag properties, never
        /// CanExecute.
        /// </summary>
        public EnvoieMobileMoneyViewModel()
        {
            Device.BeginInvokeOnMainThread(async () => await GetAccountForCurrentUser());
            Device.BeginInvokeOnMainThread(async () => await ReloadOperateur());

            // Sharing one predicate means starting any of these operations blocks the other three
            // until CanExecute returns to false.
            ReloadAccountCommand = new Command(async () => await GetAccountForCurrentUser(), () => !CanExecute);
            ReloadOperateurCommand = new Command(async () => await ReloadOperateur(), () => !CanExecute);
            EnvoyerCommand = new Command(async () => await Envoyer(), () => !CanExecute);
            ChooseAccountCommand = new Command(async () => await ChooseAccount(), () => !CanExecute);
        }

        #endregion Default Constructor

        #region Default Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every setter in this class passes its name explicitly, so the CallerMemberName default
        /// is not relied on.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #endregion Default Events

        #region Command Methode

        /// <summary>
        /// Raises HaveOperator, swaps in the static operator list, yields for about 10 ms, then
        /// lowers the flag. SelectedOperator is left as it was, so it is not re-pointed at an item
        /// of the new list.
        /// </summary>
        private async Task ReloadOperateur()
        {
            HaveOperator = true;

            OperatorList = DonneesStatiques.GetOperateurMobileMoney();

            await Task.Delay(10);

            HaveOperator = false;

        }


        /// <summary>
        /// Shows an informational popup and waits for the user to close it, holding the busy flag
        /// for that whole time.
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
        /// Validates in a fixed order, and the first failure shows one popup, clears CanExecute and
        /// returns. The order is: empty phone, amount or reason; no operator; no account; bad phone
        /// format; phone not matching the operator. It then initializes the transaction, lets the
        /// user confirm it and makes it. Every return path, including the catch, sets CanExecute
        /// back to false.
        /// </summary>
        private async Task Envoyer()
        {

            //autrement appel pour recuperer les frais init

            CanExecute = true;
            DynamicPopUpPage popup;

            try
            {
                // Checking for empty strings first means EntryValidator and getOperator never
                // receive null or empty input.
                if (string.IsNullOrEmpty(Telephone) || string.IsNullOrEmpty(Montant) || string.IsNullOrEmpty(Raison))
                {
                    popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorEmptyEntry, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup, true);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync(true);
                    CanExecute = false;
                    return;
                }

                // This must come before the Sigle comparison and the payload, which both
                // dereference SelectedOperator.
                if (SelectedOperator == null)
                {
                    popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorEmptyOperator, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup, true);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync(true);
                    CanExecute = false;
                    return;
                }

                // This must come before the payload reads the account's four identifier fields.
                if (SelectedAccount == null)
                {
                    popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorEmptyAccount, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup, true);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync(true);
                    CanExecute = false;
                    return;
                }

                // The format check runs before the operator lookup, so getOperator only sees
                // numbers that passed validation.
                if (!EntryValidator.IsValidPhoneNumber(Telephone))
                {
                    popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorPhoneNumber, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup, true);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync(true);
                    CanExecute = false;
                    return;
                }

                // This rejects a number whose derived operator differs from the one the user
                // picked, even when the number itself is well formed.
                if (TraitementFunction.getOperator(Telephone) != SelectedOperator.Sigle)
                {
                    popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.PhoneNumberDontMatchOperator, DynamicPopUpViewModel.EnumInputType.Ok);
                    await PopupNavigation.Instance.PushAsync(popup, true);
                    await popup.PopupClosedTask;
                    await PopupNavigation.Instance.PopAllAsync(true);
                    CanExecute = false;
                    return;
                }

                // Json.NET serializes this anonymous object with its property names as the JSON
                // keys. PayAccountTransactionId is sent as an empty string.
                var data = new
                {
                    CurrencyIso = SelectedOperator.Abr,
                    MobileOperatorIso = DonneesStatiques.ServiceID["BANKTOWALET"],
                    AgentId = Session.UserId,
                    PhoneNumber = Telephone,
                    Amount = Montant,
                    Motif = Raison,
                    GradeId = SelectedAccount.GradeId,
                    ProvidersId = SelectedAccount.ProvidersId,
                    AccountNumber = SelectedAccount.AccountNumber,
                    AccountTypesId = SelectedAccount.AccountTypeId,
                    PayAccountTransactionId = ""
                };



                //Appel webservice pour recuperer es frais

                string url = new ApiParameter().ServeurName + "/Retrait/Init";
                // A new client is created for this call and disposed at the end of the block, so
                // the headers set on DefaultRequestHeaders affect only this request.
                using (var handlerCurrentClient = new HttpClient())
                {
                    var jsonString = JsonConvert.SerializeObject(data);

                    HttpContent contentPost = new StringContent(jsonString);
                    contentPost.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    handlerCurrentClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    //Entete http, info user
                    handlerCurrentClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                    // A non-2xx status does not throw and is handled through IsSuccessStatusCode
                    // below; transport failures throw and reach the catch, which shows ex.Message.
                    HttpResponseMessage response = await handlerCurrentClient.PostAsync(new Uri(url), contentPost);




                    if (response.IsSuccessStatusCode)
                    {
                        var contentFromResponse = await response.Content.ReadAsStringAsync();
                        // The body is read as a Response envelope. Status is compared as a string
                        // against the SUCCES entry, and Data is parsed a second time from its
                        // ToString text. A null Data throws NullReferenceException on ToString,
                        // which the catch turns into a popup.
                        Response apiResponse = JsonConvert.DeserializeObject<Response>(contentFromResponse);

                        string apiResult = apiResponse.Data.ToString();

                        if (apiResponse.Status.ToString() == DonneesStatiques.APIResponseType["SUCCES"])
                        {
                            if (!String.IsNullOrEmpty(apiResult))
                            {
                                Transaction transactionInited = JsonConvert.DeserializeObject<Transaction>(apiResult);

                                // Builds the total the sender pays from the fee and the amount;
                                // with numeric values, an Amount of 1000 and FromFees of 50 give
                                // 1050.
                                transactionInited.MontantNet = transactionInited.FromFees + transactionInited.Amount;
                                // The beneficiary phone is filled from the local entry, not from
                                // the server response, before the transaction is handed to the
                                // confirmation popup.
                                transactionInited.PhoneBeneficiaire = Telephone;




                                EnvoieMobileMoneyPopUp detail = new EnvoieMobileMoneyPopUp(transactionInited);
                                await PopupNavigation.Instance.PushAsync(detail, true);

                                // The popup returns a seven-item tuple: Item1 is the outcome and
                                // Item2 becomes the Make Motif, and the remaining items are not
                                // read here. A null result skips Make entirely.
                                Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string> popUpResult = await detail.PopupClosedTask;
                                await PopupNavigation.Instance.PopAllAsync(true);

                                if (popUpResult != null)
                                {
                                    // A cancel stops before /Retrait/Make, so the transaction
                                    // created by Init is never made from this screen.
                                    if (popUpResult.Item1 == DynamicPopUpViewModel.EnumOutputType.Cancel)
                                    {
                                        CanExecute = false;
                                        return;
                                    }

                                    // The Make request carries only the id returned by Init and
                                    // the text from the confirmation popup; Raison is not resent.
                                    var dataMake = new
                                    {
                                        RetraitId = transactionInited.Id,
                                        Motif = popUpResult.Item2
                                    };

                                    url = new ApiParameter().ServeurName + "/Retrait/Make";

                                    // The second client gets the same Accept and bearer headers as
                                    // the Init client.
                                    using (var handlerCurrentClientMake = new HttpClient())
                                    {
                                        var jsonStringMake = JsonConvert.SerializeObject(dataMake);

                                        HttpContent contentPostMake = new StringContent(jsonStringMake);
                                        contentPostMake.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                                        handlerCurrentClientMake.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                                        //Entete http, info user
                                        handlerCurrentClientMake.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                                        HttpResponseMessage responseMake = await handlerCurrentClientMake.PostAsync(new Uri(url), contentPostMake);

                                        if (responseMake.IsSuccessStatusCode)
                                        {
                                            var contentFromResponseMake = await responseMake.Content.ReadAsStringAsync();
                                            Response apiResponseMake = JsonConvert.DeserializeObject<Response>(contentFromResponseMake);

                                            string apiResultMake = apiResponseMake.Data.ToString();

                                            // Both the SUCCES and the non-SUCCES branch end by
                                            // replacing MainPage with a new HomePage, so the user
                                            // leaves this screen either way. Only a non-2xx Make
                                            // response keeps them here.
                                            if (apiResponseMake.Status.ToString() == DonneesStatiques.APIResponseType["SUCCES"])
                                            {
                                                popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Success, AppResource.SuccessTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                                                await PopupNavigation.Instance.PushAsync(popup, true);
                                                await popup.PopupClosedTask;
                                                await PopupNavigation.Instance.PopAllAsync(true);

                                                //aller a la page principale
                                                Application.Current.MainPage = new HomePage(null);
                                                CanExecute = false;

                                                return;
                                            }
                                            else
                                            {
                                                popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.FaildTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                                                await PopupNavigation.Instance.PushAsync(popup, true);
                                                await popup.PopupClosedTask;
                                                await PopupNavigation.Instance.PopAllAsync(true);

                                                //aller a la page principale
                                                Application.Current.MainPage = new HomePage(null);
                                                CanExecute = false;

                                                return;

                                            }
                                        }
                                        else
                                        {
                                            // A non-2xx body is still parsed as a Response and its
                                            // Message is shown. If the body is not valid JSON,
                                            // DeserializeObject throws and the catch shows the
                                            // exception message instead.
                                            var contentFromResponseMake = await responseMake.Content.ReadAsStringAsync();
                                            Response apiResponseMake = JsonConvert.DeserializeObject<Response>(contentFromResponseMake);

                                            popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponseMake.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                                            await PopupNavigation.Instance.PushAsync(popup, true);
                                            await popup.PopupClosedTask;
                                            await PopupNavigation.Instance.PopAllAsync(true);
                                            CanExecute = false;
                                            return;
                                        }

                                    }

                                }
                                else
                                {
                                    // The popup returned no result, so any remaining popups are
                                    // cleared and nothing is sent to Make.
                                    await PopupNavigation.Instance.PopAllAsync(true);

                                    CanExecute = false;
                                    return;
                                }



                            }
                            else
                            {
                                // The server reported SUCCES but returned empty Data, so there is
                                // no transaction to confirm.
                                popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.ErrorInitTransaction, DynamicPopUpViewModel.EnumInputType.Ok);
                                await PopupNavigation.Instance.PushAsync(popup, true);
                                await popup.PopupClosedTask;
                                await PopupNavigation.Instance.PopAllAsync(true);
                                CanExecute = false;
                                return;
                            }
                        }
                        else
                        {
                            // The HTTP call succeeded, but the envelope status is not the SUCCES
                            // value.
                            popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, AppResource.CallAPIFaild, DynamicPopUpViewModel.EnumInputType.Ok);
                            await PopupNavigation.Instance.PushAsync(popup, true);
                            await popup.PopupClosedTask;
                            await PopupNavigation.Instance.PopAllAsync(true);
                            CanExecute = false;
                            return;
                        }
                    }
                    else
                    {
                        // A failed Init status uses the server's Message text for the popup, with
                        // the same parse-failure fallback to the catch as the Make path.
                        var contentFromResponse = await response.Content.ReadAsStringAsync();
                        Response apiResponse = JsonConvert.DeserializeObject<Response>(contentFromResponse);

                        popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                        await PopupNavigation.Instance.PushAsync(popup, true);
                        await popup.PopupClosedTask;
                        await PopupNavigation.Instance.PopAllAsync(true);
                        CanExecute = false;
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks, the serialization, the HTTP calls or the earlier
                // popups lands here and is shown by its Message.
                popup = new DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message, DynamicPopUpViewModel.EnumInputType.Ok);
                await PopupNavigation.Instance.PushAsync(popup, true);
                await popup.PopupClosedTask;
                await PopupNavigation.Instance.PopAllAsync(true);
                CanExecute = false;
                return;
            }

        }
        #endregion Command Methode

        #region Non Command Methode
        /// <summary>
        /// Sends a GET with the current UserId and a bearer token, replaces UserAccountList with
        /// the parsed Data, and selects the first account. Every failure is swallowed: the list
        /// stays as it was and HaveAccount is cleared.
        /// </summary>
        public async Task GetAccountForCurrentUser()
        {
            try
            {
                HaveAccount = true;
                string url = new ApiParameter().ServeurName + "/Accounts/ListAccout";
                using (var handlerCurrentClient = new HttpClient())
                {
                    handlerCurrentClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    //Entete http, info user
                    handlerCurrentClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Session.Token);
                    // The user id is passed as a query string value, and the request has no body.
                    HttpResponseMessage response = await handlerCurrentClient.GetAsync(url + "?UserId=" + Session.UserId);
                    if (response.IsSuccessStatusCode)
                    {
                        var contentFromResponse = await response.Content.ReadAsStringAsync();
                        Response apiResponse = JsonConvert.DeserializeObject<Response>(contentFromResponse);


                        string apiResult = apiResponse.Data.ToString();
                        // If Data parses to null, the Count check below throws and the catch
                        // handles it.
                        UserAccountList = JsonConvert.DeserializeObject<ObservableCollection<Account>>(apiResult);

                        // Both branches clear HaveAccount. Only a non-empty list changes
                        // SelectedAccount; with three accounts, for example, the first one becomes
                        // selected, while an empty list keeps the previous selection.
                        if (UserAccountList.Count == 0)
                        {
                            HaveAccount = false;
                        }
                        else
                        {
                            HaveAccount = false;
                            SelectedAccount = UserAccountList[0];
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

                // Clearing the flag here keeps a failed load from leaving the loading state on.
                HaveAccount = false;
            }
        }

        #endregion Non Command Methode
    }
}
