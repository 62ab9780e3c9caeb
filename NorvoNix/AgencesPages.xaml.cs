/*
 * Xamarin.Forms page whose back handler replaces the app's root page with a new OtherPage rather
 * than popping a navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AgencesPages : ContentPage
    {
        public AgencesPages()
        {
            InitializeComponent();
        }

            /// <summary>
            /// Retour vers la PAGE précédente button
            /// </summary>
            private void BackToOtherPage(object sender, System.EventArgs e)
            {
                // Assigning MainPage discards this page; OtherPage is freshly constructed, so any
                // state of an earlier instance is not restored.
                Application.Current.MainPage = new OtherPage();
            }
    }
}
