/*
 * Shows a popup page whose caller can await its closing and get back the view model's seven-part
 * ReturnValue tuple. Each appearance creates a new TaskCompletionSource, disappearing completes
 * it, and PopupClosedTask hands out its task. Before the first OnAppearing the field is null, so
 * the task should be read only after the page has appeared.
 */
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddTerminalPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        // Variable principale pour géré le résutl du PopUp
        private TaskCompletionSource<System.Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>> _taskCompletionSource;

        // On ouvre le popup =>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _taskCompletionSource = new TaskCompletionSource<System.Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>>(); // Important : Instanciation sur chaque appear
        }

        // On ferme le popup =>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // SetResult can complete a source only once, so the new source from each appearance
            // lets every show-and-hide cycle finish its own task.
            _taskCompletionSource.SetResult(((DynamicPopUpViewModel)BindingContext).ReturnValue);
        }

        // Récupération du TaskCompletionSource
        public Task<System.Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>> PopupClosedTask
        {
            get
            {
                // The task returned is the one for the current appearance.
                return _taskCompletionSource.Task;
            }
        }

        #region Constructeur

        public AddTerminalPopUp()
        {          
            InitializeComponent();
            // This view model's ReturnValue is what OnDisappearing hands to awaiting callers.
            BindingContext = new DynamicPopUpViewModel(null);
        }
        #endregion

    }
}
