/*
 * Backs a reusable popup. The first constructor picks an icon from the title type, and
 * PopUpTypeToIsVisibleConverter lets a view bind the visibility of its buttons and entry to
 * InputType. Each button command stores the choice and the typed text in ReturnValue and then pops
 * the top popup, so a caller reads ReturnValue after the popup has closed. The second constructor
 * carries a Transaction and always asks for input.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NorvoNix
{
    public class DynamicPopUpViewModel : INotifyPropertyChanged
    {
        public enum EnumTitleType
        {
            Faild,
            Work,
            Success,
        }

        public enum EnumInputType
        {
            Ok,
            OkCancel,
            OkCancelWithInput,
            YesNo,
        }

        public enum EnumOutputType
        {
            Ok,
            Cancel,
            Yes,
            No,
        }

        private string image;
        private string message;
        private EnumInputType inputType;
        private string inputValue;
        private Transaction transaction;
        private string champ01;

        /// <summary>
        /// Set before the popup is popped: the button chosen, then the typed value.
        /// </summary>
        public Tuple<EnumOutputType, string, string, string, string, string, string> ReturnValue;

        public DynamicPopUpViewModel(EnumTitleType title, string message, EnumInputType inputType)
        {
            // Faild gives error.png and Success gives success.png; Work gives info.png.
            Image = title == EnumTitleType.Faild ? "error.png" : title == EnumTitleType.Success ? "success.png" : "info.png";
            Message = message;
            InputType = inputType;
            InitCommands();
        }

        /// <summary>
        /// Sets no Image or Message, so both stay null here.
        /// </summary>
        public DynamicPopUpViewModel(Transaction transaction)
        {
            Transaction = transaction;
            InputType = EnumInputType.OkCancelWithInput;
            InitCommands();
        }

        void InitCommands()
        {
            OkCommand = new Command(async () => await ClosePopUp(EnumOutputType.Ok));
            CancelCommand = new Command(async () => await ClosePopUp(EnumOutputType.Cancel));
            YesCommand = new Command(async () => await ClosePopUp(EnumOutputType.Yes));
            NoCommand = new Command(async () => await ClosePopUp(EnumOutputType.No));
        }

        private async Task ClosePopUp(EnumOutputType outputType)
        {
            // Item2 is Champ01 when it is set and InputValue otherwise, while Item3 is always
            // InputValue and Items 4 to 7 are always null. For example, Champ01 "1234" with
            // InputValue "x" gives Ok, "1234", "x".
            ReturnValue = new Tuple<EnumOutputType, string, string, string, string, string, string>(outputType, Champ01 ?? InputValue, InputValue, null, null, null, null);
            // ReturnValue is set first so that it is already filled when the popup is removed.
            await PopupNavigation.Instance.PopAsync(true);
        }

        public string Image { get => image; set { image = value; OnPropertyChanged(); } }
        public string Message { get => message; set { message = value; OnPropertyChanged(); } }
        public EnumInputType InputType { get => inputType; set { inputType = value; OnPropertyChanged(); } }
        public string InputValue { get => inputValue; set { inputValue = value; OnPropertyChanged(); } }
        public Transaction Transaction { get => transaction; set { transaction = value; OnPropertyChanged(); } }
        public string Champ01 { get => champ01; set { champ01 = value; OnPropertyChanged(); } }

        public ICommand OkCommand { get; protected set; }
        public ICommand CancelCommand { get; protected set; }
        public ICommand YesCommand { get; protected set; }
        public ICommand NoCommand { get; protected set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string name = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// True when the popup's InputType is one of the '|'-separated names of the parameter, e.g.
    /// "OK|OKCANCEL".
    /// </summary>
    public class PopUpTypeToIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value's name is upper-cased but the parameter is not, so the parameter must be
            // written in capitals. Matching is exact per segment, so OkCancelWithInput does not
            // match "OKCANCEL". A null value or a null parameter gives false.
            return ((parameter as string) ?? "").Split('|').Contains(value?.ToString().ToUpperInvariant());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works one way only; a two-way binding that writes back throws.
            throw new NotImplementedException();
        }
    }
}
