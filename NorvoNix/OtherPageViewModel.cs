/*
 * Offers four navigation commands: back to login, agencies, adding a terminal and help. Each one
 * sets CanExecute to true, waits briefly, replaces App.Current.MainPage with a new page, then sets
 * CanExecute back to false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NorvoNix
{
    public class OtherPageViewModel : System.ComponentModel.INotifyPropertyChanged

    {
        /// <summary>
        /// True while a navigation runs; the commands only run when it is false.
        /// </summary>
        private bool canExecute;

        [Obsolete]
        public OtherPageViewModel()
        {
            // The commands are built before anything sets CanExecute, since its setter calls
            // ChangeCanExecute on all four.
            BackToLoginCommand = new Command(async () => { await BackToLogin(); }, () => !CanExecute);
            AgencesCommand = new Command(async () => { await ShowAgence(); }, () => !CanExecute);
            AddTerminalCommand = new Command(async () => { await AddTerminal(); }, () => !CanExecute);
            HelpCommand = new Command(async () => { await ShowHelp(); }, () => !CanExecute);
        }
        /// <summary>
        /// The setter makes all four commands re-query their !CanExecute predicate.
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
                OnPropertyChanged();
                AgencesCommand.ChangeCanExecute();
                HelpCommand.ChangeCanExecute();
                AddTerminalCommand.ChangeCanExecute();
                BackToLoginCommand.ChangeCanExecute();
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public Command BackToLoginCommand { get; }
        public Command AgencesCommand { get; }
        public Command HelpCommand { get; }
        public Command AddTerminalCommand { get; }


        /// <summary>
        /// The 10 ms delay yields to the UI loop after the commands are disabled and before the
        /// main page is replaced. The three methods below follow the same steps.
        /// </summary>
        [Obsolete]
        private async Task ShowHelp()
        {
            CanExecute = true;
            await Task.Delay(10);
            App.Current.MainPage = new HelpPage();
            CanExecute = false;
        }
        private async Task ShowAgence()
        {
            CanExecute = true;
            await Task.Delay(10);
            App.Current.MainPage = new AgencesPages();
            CanExecute = false;
        }

        private async Task AddTerminal()
        {
            CanExecute = true;
            await Task.Delay(10);
            App.Current.MainPage = new AddTerminalPage();
            CanExecute = false;
        }

        private async Task BackToLogin()
        {
            CanExecute = true;
            await Task.Delay(10);
            App.Current.MainPage = new LoginPage();
            CanExecute = false;
        }
        void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
