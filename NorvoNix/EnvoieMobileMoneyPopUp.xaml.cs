using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvoieMobileMoneyPopUp : PopupPage
    {
        /// <summary>
        /// Holds the result of one showing of the popup and is replaced on every appearance.
        /// </summary>
        private TaskCompletionSource<Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>> _taskCompletionSource;

        /// <summary>
        /// Callers await this to get the view model's output once the popup disappears.
        /// </summary>
        public Task<Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>> PopupClosedTask => _taskCompletionSource.Task;

        public EnvoieMobileMoneyPopUp(Transaction transaction)
        {
            InitializeComponent();
            // This view model, built from the transaction, supplies the ReturnValue handed back on
            // close.
            BindingContext = new DynamicPopUpViewModel(transaction);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A fresh source per appearance lets the page be shown again, since a completed source
            // cannot be completed twice.
            _taskCompletionSource = new TaskCompletionSource<Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>>();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Completes the awaited task with the ReturnValue the view model holds at closing.
            _taskCompletionSource.SetResult(((DynamicPopUpViewModel)BindingContext).ReturnValue);
        }
    }
}
