/*
 * Backs a language pop-up with one command per language. Each command applies its culture to the
 * default thread culture, the current thread's UI culture, the resource class and a platform
 * language service. It then records the choice in ReturnValue and closes the pop-up.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NorvoNix
{
    public class LanguagePopUpViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Stays null until a command runs, so a caller reading it after the pop-up closes without
        /// a choice gets null.
        /// </summary>
        public Tuple<EnumOutputType> ReturnValue;
        public enum EnumOutputType
        {
            English,
            French,
        }


        public LanguagePopUpViewModel()
        {
            EnglishCommand = new Command(async () =>
            {
                var culture = new CultureInfo("en-US");
                // This sets the culture that new threads start with; the UI culture of the current
                // thread is set on the next line.
                CultureInfo.DefaultThreadCurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                Resources.AppResource.Culture = culture;
                DependencyService.Get<ILanguageService>().SetLanguage("en-US");
                await this.ClosePopUp(EnumOutputType.English);
            });

            FrenchCommand = new Command(async () =>
            {
                var culture = new CultureInfo("fr-FR");
                CultureInfo.DefaultThreadCurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                Resources.AppResource.Culture = culture;
                DependencyService.Get<ILanguageService>().SetLanguage("fr-FR");

                await this.ClosePopUp(EnumOutputType.French);
            });
        }
        private async Task ClosePopUp(EnumOutputType outputType)
        {
            // The choice is stored before the pop-up is removed, so code reacting to the close
            // already sees it.
            this.ReturnValue = new Tuple<EnumOutputType>(outputType);
            await PopupNavigation.Instance.PopAsync(true);
        }

        #region Evenement

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region
        public ICommand EnglishCommand { get; protected set; }
        public ICommand FrenchCommand { get; protected set; }
        #endregion

        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
