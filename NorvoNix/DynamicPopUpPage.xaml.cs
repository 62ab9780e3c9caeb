using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicPopUpPage : PopupPage
    {
        private TaskCompletionSource<Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>> _taskCompletionSource;

        /// <summary>
        /// Valid only after OnAppearing creates the source; read earlier, the field is null and
        /// this throws, so await it once the popup is shown.
        /// </summary>
        public Task<Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>> PopupClosedTask => 
            _taskCompletionSource.Task;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="inputType"></param>
		public DynamicPopUpPage(DynamicPopUpViewModel.EnumTitleType title, string message, DynamicPopUpViewModel.EnumInputType inputType)
		{
			InitializeComponent();
            // OnDisappearing casts BindingContext back to this type.
            this.BindingContext = new DynamicPopUpViewModel(title, message, inputType);
		}

        /// <summary>
        /// Shows a popup with an OK button and waits until it is closed.
        /// </summary>
        public static async Task Show(DynamicPopUpViewModel.EnumTitleType title, string message)
        {
            var popup = new DynamicPopUpPage(title, message, DynamicPopUpViewModel.EnumInputType.Ok);
            await PopupNavigation.Instance.PushAsync(popup);
            await popup.PopupClosedTask;
            await PopupNavigation.Instance.PopAllAsync();
        }

        /// <summary>
        /// OnAppearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Get page instantiated an re-instantiate the TaskCompletionSource
            _taskCompletionSource = new TaskCompletionSource<Tuple<DynamicPopUpViewModel.EnumOutputType, string, string, string, string, string, string>>();
        }

        /// <summary>
        /// OnDisappearing
        /// </summary>
        protected override void OnDisappearing()
        {
            // Completes with the view model's ReturnValue at close. Each OnAppearing makes a fresh
            // source, so SetResult never runs twice on one.
            base.OnDisappearing();

            // Send the result of popup when it is closed
            _taskCompletionSource.SetResult(((DynamicPopUpViewModel)BindingContext).ReturnValue);
        }
    }
}
