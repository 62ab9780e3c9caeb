/*
 * Backs a change-PIN form with three bound entries (old, new and confirmation) and a command that
 * checks them, posts the change for the session's user and reports the result in a popup.
 * CanExecute acts as a busy flag that ChangePin sets for its whole run. The command's predicate
 * negates that flag, so the command stays disabled until the request finishes and a second tap
 * cannot start an overlapping change.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace NorvoNix
{
    public class UpdatePinViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// True while ChangePin is running; the command can execute only while this is false.
        /// </summary>
        private bool canExecute;
        private string lassPin;
        private string newPin;
        private string confirmPin;

        public UpdatePinViewModel()
        {
            ChangePinCommand = new Command(async () => await ChangePin(), () => !CanExecute);
        }

        public bool CanExecute
        {
            get { return canExecute; }
            set
            {
                canExecute = value;
                OnPropertyChanged();
                // Makes the Command query its predicate again, so a button bound to it enables or
                // disables as the flag changes.
                ChangePinCommand.ChangeCanExecute();
            }
        }
        public string LassPin { get { return lassPin; } set { lassPin = value; OnPropertyChanged(); } }
        public string NewPin { get { return newPin; } set { newPin = value; OnPropertyChanged(); } }
        public string ConfirmPin { get { return confirmPin; } set { confirmPin = value; OnPropertyChanged(); } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command ChangePinCommand { get; }

        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// Every exit passes through finally, which clears the busy flag and enables the command
        /// again: a validation popup, an API failure, an exception or success.
        /// </summary>
        async Task ChangePin()
        {
            CanExecute = true;
            try
            {
                // The empty check runs before the match check, so blank entries report
                // ErrorEmptyEntry even when they also differ.
                if (string.IsNullOrEmpty(LassPin) || string.IsNullOrEmpty(NewPin) || string.IsNullOrEmpty(ConfirmPin))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorEmptyEntry);
                    return;
                }
                if (NewPin != ConfirmPin)
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, Resources.AppResource.ErrorPinNotMatch);
                    return;
                }
                // OldPin is taken from LassPin and NewPin keeps its own name; ConfirmPin is only
                // compared locally and is not sent.
                var param = new { UserId = Session.UserId, OldPin = LassPin, NewPin };
                var response = await new ApiParameter().PostAsync("/Authenticate/ChangePin", param);
                var apiResponse = JsonConvert.DeserializeObject<Response>(await response.Content.ReadAsStringAsync());
                // An HTTP error status and a success reply with no Data both count as failure. The
                // server's Message is shown when present, and CallAPIFaild otherwise.
                if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(apiResponse.Data?.ToString()))
                {
                    await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, apiResponse.Message ?? Resources.AppResource.CallAPIFaild);
                    return;
                }
                // The chained assignment nulls all three properties, and each raises
                // PropertyChanged, so the bound entries are cleared before the success popup
                // appears.
                LassPin = NewPin = ConfirmPin = null;
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Success, Resources.AppResource.SuccessChangePin);
            }
            catch (Exception ex)
            {
                // Failures from the request, from deserialisation or from a popup land here and
                // show the exception's own message.
                await DynamicPopUpPage.Show(DynamicPopUpViewModel.EnumTitleType.Faild, ex.Message);
            }
            finally
            {
                CanExecute = false;
            }
        }
    }
}
