/*
 * Shows a language popup and hands its result back to the caller as a task. Each appearance
 * creates a fresh completion source and clears the view model's return value. Closing completes
 * that task with the view model's value, which stays null if nothing set it.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePopUpPage : PopupPage
    {
        /// <summary>
        /// Read this after the page has appeared, because OnAppearing creates the source behind it.
        /// </summary>
        public Task<System.Tuple<LanguagePopUpViewModel.EnumOutputType>> PopupClosedTask
        {
            get
            {
                return _taskCompletionSource.Task;
            }
        }

        private TaskCompletionSource<System.Tuple<LanguagePopUpViewModel.EnumOutputType>> _taskCompletionSource;

        public LanguagePopUpPage()
        {
            InitializeComponent();
            BindingContext = new LanguagePopUpViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _taskCompletionSource = new TaskCompletionSource<System.Tuple<LanguagePopUpViewModel.EnumOutputType>>();
            ((LanguagePopUpViewModel)BindingContext).ReturnValue = null;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Completes the current appearance's task.
            _taskCompletionSource.SetResult(((LanguagePopUpViewModel)BindingContext).ReturnValue);
        }
    }
}
