/*
 * Builds the compiled XAML help view and gives it a new HelpViewModel as its binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorvoNix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpView : ContentView
    {
        [Obsolete]
        public HelpView()
        {
            InitializeComponent();
            // Each HelpView gets its own view model instance, assigned once the XAML elements
            // exist.
            BindingContext = new HelpViewModel();
        }
    }
}
