/*
 * Drives the home screen by building a fixed set of grouped menu entries whose titles come from
 * localized resources, and by letting the user switch the app language. ChangeLanguage asks for a
 * choice through an action sheet, maps the chosen display name back to a culture code, applies it
 * to the toolkit's localization manager and rebuilds the menu groups. CanEdite and CanExecute are
 * flipped for the duration of that dialog and restored in a finally block, so they reset even on
 * cancel or error. The current language label is produced lazily from the same name-to-culture
 * table.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace NorvoNix
{
    public class HomeViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Wraps GetCurrentLanguageName, so the toolkit recomputes the label when the localization
        /// culture changes instead of keeping a fixed string.
        /// </summary>
        public LocalizedString CurrentLanguage { get; }
        public bool CanEdite
        {
            get { return canEdite; }
            set
            {
                this.canEdite = value;
                OnPropertyChanged("CanEdite");
            }
        }
        public bool CanExecute
        {
            get { return this.canExecute; }
            set
            {
                this.canExecute = value;
                OnPropertyChanged("CanExecute");
            }
        }

        #region Attributes
        bool canExecute;
        bool canEdite = true;
        #endregion


        public HomeViewModel()
        {
            // Titles are read from the resources at the moment the groups are built, which is why
            // ChangeLanguage rebuilds them afterwards.
            GroupMenuItems = GetGroupMenuItems();
            CurrentLanguage = new LocalizedString(GetCurrentLanguageName);
            ChangeLanguageCommand = new AsyncCommand(ChangeLanguage);
        }
        #region Evenement

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public ObservableCollection<Menu> MenuItems
        {
            get { return this.menuItems; }
            set
            {
                this.menuItems = value;
                OnPropertyChanged("MenuItems");
            }
        }
        public ObservableCollection<GroupMenu> GroupMenuItems
        {
            get { return this.groupMenuItems; }
            set
            {
                this.groupMenuItems = value;
                OnPropertyChanged("GroupMenuItems");
            }
        }

        /// <summary>
        /// Builds a fresh collection on every call, replacing the previous groups rather than
        /// editing their titles in place.
        /// </summary>
        ObservableCollection<GroupMenu> GetGroupMenuItems()
        {
            var menuItems = new ObservableCollection<GroupMenu>
            {
                new GroupMenu
                {
                    Title = Resources.AppResource.EnvoieArgent,
                    SubMenuItems = new ObservableCollection<Menu>
                    {
                        new Menu { Title = Resources.AppResource.MobileMoney,Icon="EnvoieMobileMoney.png",Key="MobileMoney" }
                    }
                },
                new GroupMenu
                {
                    Title = Resources.AppResource.Versementbanquaire,
                    SubMenuItems = new ObservableCollection<Menu>
                    {
                        new Menu { Title = Resources.AppResource.VersementMobile,Icon="VersementBanquaire.png",Key="VMobileMoney" }
                    }
                },
                new GroupMenu
                {
                    Title = Resources.AppResource.Virement,
                    SubMenuItems = new ObservableCollection<Menu>
                    {
                        new Menu { Title = Resources.AppResource.CompteBank,Icon="EnvoieBankToBank.png",Key="CompteBancaire" }
                    }
                },
                new GroupMenu
                {
                    Title = Resources.AppResource.Paiement,
                    SubMenuItems = new ObservableCollection<Menu>
                    {
                        new Menu { Title = Resources.AppResource.AchatCredit,Icon="MoneyCall.png",Key="AchatCredit" }
                    }
                },
                new GroupMenu
                {
                    Title = Resources.AppResource.Consultation,
                    SubMenuItems = new ObservableCollection<Menu>
                    {
                        new Menu { Title = Resources.AppResource.Historique,Icon="Historique.png",Key="Historique" },
                        new Menu { Title = Resources.AppResource.MesComptes,Icon="Compte.png",Key="MesComptes" }

                    }
                },
                new GroupMenu
                {
                    Title = Resources.AppResource.MonCompte,
                    SubMenuItems = new ObservableCollection<Menu>
                    {
                        new Menu { Title = Resources.AppResource.ChangerPass,Icon="Password.png",Key="UpdatePass" },
                        new Menu { Title = Resources.AppResource.ChangerCodePin,Icon="Pin.png",Key="UpdatePin" },
                        new Menu { Title = Resources.AppResource.AjoutCompteBancaire,Icon="AddAccount.png",Key="MesComptes" }
                    }
                },
                new GroupMenu
                {
                    Title = Resources.AppResource.Apropos,
                    SubMenuItems = new ObservableCollection<Menu>
                    {
                        new Menu { Title =Resources.AppResource.Aide ,Icon="Help.png",Key="Aide" },
                        new Menu { Title = Resources.AppResource.Contacts,Icon="Contact.png",Key="Contact" }
                    }
                }

            };

            return menuItems;
        }

        ObservableCollection<Menu> menuItems;
        ObservableCollection<GroupMenu> groupMenuItems;
        public IAsyncCommand ChangeLanguageCommand { get; }

        /// <summary>
        /// Names are stored as functions so they are read in the current language each time; a null
        /// culture code marks the follow-the-system entry.
        /// </summary>
        readonly List<(Func<string> Name, string CultureString)> languageMapping = new List<(Func<string>, string)>
        {
            (() => Resources.AppResource.Systeme, null),
            (() => Resources.AppResource.English, "en"),
            (() => Resources.AppResource.French, "fr")
        };

        #region Methodes
        private void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        /// <summary>
        /// Matches the two-letter code of the current culture, for example "fr" from fr-FR gives
        /// the French entry; a code with no entry, such as "de", yields the default tuple with a
        /// null Name and falls back to the culture's own display name.
        /// </summary>
        string GetCurrentLanguageName()
        {
            var name = languageMapping.SingleOrDefault(m => m.CultureString == LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName).Name;
            if (name == null)
                return LocalizationResourceManager.Current.CurrentCulture.DisplayName;
            return name();
        }

        /// <summary>
        /// The flags are set before the dialog opens and restored in finally, so they reset whether
        /// the user picks, cancels or an exception is thrown.
        /// </summary>
        async Task ChangeLanguage()
        {

            try
            {
                CanEdite = false;
                CanExecute = true;
                // Cancel and destruction labels are null, so the sheet lists only the language
                // names; dismissing it returns null.
                var selectedName = await Application.Current.MainPage.DisplayActionSheet(Resources.AppResource.ChangeLanguage, null, null, languageMapping.Select(m => m.Name()).ToArray());
                if (selectedName is null)
                    return;

                // The selected label is mapped back to its entry by comparing against freshly
                // evaluated names, so the sheet and the lookup use the same language.
                var cultureString = languageMapping.Single(m => m.Name() == selectedName).CultureString;
                // The system entry restores CultureInfo.CurrentCulture; other entries build a
                // culture from the neutral code, such as "en".
                LocalizationResourceManager.Current.CurrentCulture = cultureString is null ? CultureInfo.CurrentCulture : new CultureInfo(cultureString);
                GroupMenuItems = GetGroupMenuItems();
            }
            finally
            {
                this.CanExecute = false;
                this.CanEdite = true;
            }

        }
    }
}
