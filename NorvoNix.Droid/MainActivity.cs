using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Headless;

namespace NorvoNix.Droid
{
    // What the Android activity does, on the headless platform; the phone is the text screen.
    public class MainActivity
    {
        static void Main() => Run(Console.In, Console.Out);

        // Starts the app and runs the screen on the given input until it ends or reads `q`.
        public static void Run(TextReader input, TextWriter output)
        {
            Forms.Init();
            Rg.Plugins.Popup.Popup.Init();
            DependencyService.Register<ILanguageService, LanguageService>();
            DependencyService.Register<ISaveImage, SaveImage>();
            Forms.LoadApplication(new App());
            Screen.Run(input, output);
        }
    }

    public class LanguageService : ILanguageService
    {
        public void SetLanguage(string culture)
        {
            CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
        }
    }

    public class SaveImage : ISaveImage
    {
        public Task SaveImageAsync(View view, string name)
        {
            Console.Out.WriteLine("SAVED IMAGE " + name);
            return Task.CompletedTask;
        }
    }
}
