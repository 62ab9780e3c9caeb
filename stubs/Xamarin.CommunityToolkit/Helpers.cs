// Stands in for the Xamarin.CommunityToolkit package on this headless machine: the localisation helpers.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        ResourceManager resourceManager;
        CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        public void Init(ResourceManager resource) => resourceManager = resource;

        public string this[string text] => resourceManager.GetString(text, CurrentCulture);

        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                currentCulture = value;
                // Not CultureInfo.CurrentUICulture: on .NET it is async-local, so a change made in an async
                // command would be undone when the command returns. The default reaches every thread.
                CultureInfo.DefaultThreadCurrentUICulture = value;
                // null: every binding on the indexer reads again.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }
    }

    public class LocalizedString : INotifyPropertyChanged
    {
        readonly Func<string> generator;

        public LocalizedString(Func<string> generator)
        {
            this.generator = generator;
            LocalizationResourceManager.Current.PropertyChanged += (s, e) =>
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Localized)));
        }

        public string Localized => generator();

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
