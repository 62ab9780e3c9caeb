/*
 * Starts the app: loads its XAML resources, points localized strings at AppResource, and opens on
 * the login page.
 */
using NorvoNix.Resources;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace NorvoNix
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            LocalizationResourceManager.Current.Init(AppResource.ResourceManager);
            MainPage = new LoginPage();
        }
    }
}
