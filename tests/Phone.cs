/*
 * Runs the app's head on its own thread against a freshly started bank server and serves as its
 * console. The head is given this reader for input and a synchronized StringWriter for output.
 * Send queues a line and blocks until the head asks for the next one, and Screen then holds only
 * what was written since the previous wait. Tap and Type find a screen line by its text and send
 * that line's leading number, followed by a value for Type. Test parallelization is off for the
 * assembly because the server address variable, secure storage and cultures are shared by the
 * whole process.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using NorvoNix.BankServer;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorvoNix.Tests
{
    // The head started as the program starts it, against a fresh bank server; a person types through its screen.
    public sealed class Phone : TextReader, IDisposable
    {
        public const string Tel = "677000001", Pass = "Azerty@1", Cni = "CNI123456", Pin = "1234";
        readonly BlockingCollection<string> typed = new BlockingCollection<string>();
        /// <summary>
        /// Released each time the head asks for input, so a count on it means the head has finished
        /// drawing.
        /// </summary>
        readonly SemaphoreSlim ready = new SemaphoreSlim(0);
        readonly StringWriter output = new StringWriter();
        readonly Thread head;
        readonly WebApplication server;
        /// <summary>
        /// Length of output already handed out, so each Screen is only the newer part.
        /// </summary>
        int shown;

        // Test threads block while the screen settles; the app's timers must still find a pool thread.
        static Phone() => ThreadPool.SetMinThreads(32, 32);

        public Phone()
        {
            server = BankServerApp.Build(0);
            server.StartAsync().Wait();
            // The server address, the cleared storage and the invariant cultures are set before
            // the head starts, so it comes up against this server with no certificate left from an
            // earlier test.
            Environment.SetEnvironmentVariable("NORVONIX_SERVER", server.Urls.First());
            SecureStorage.RemoveAll();
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            LocalizationResourceManager.Current.CurrentCulture = CultureInfo.InvariantCulture;
            head = new Thread(() => NorvoNix.Droid.MainActivity.Run(this, TextWriter.Synchronized(output)));
            head.Start();
            // The constructor returns once the first screen is drawn.
            Wait();
        }

        public Bank Bank => Bank.Current;

        // What the screen shows now.
        public string Screen { get; private set; }

        public override string ReadLine()
        {
            // Releasing before Take means the waiting test thread resumes only once the head is
            // blocked for input.
            ready.Release();
            return typed.Take();
        }

        void Wait()
        {
            // The test fails after 30 seconds without a new request for input.
            Assert.True(ready.Wait(30000), "the screen did not settle");
            var all = output.ToString();
            Screen = all.Substring(shown);
            shown = all.Length;
        }

        public string Send(string line)
        {
            typed.Add(line);
            Wait();
            return Screen;
        }

        // The number of the first line that holds the text.
        public int Line(string text)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => l.Contains(text));
            Assert.True(line != null, $"'{text}' is not on the screen:\n{Screen}");
            // Lines are expected to start with "number.": "12. [OK]" gives 12, and int.Parse
            // throws on a line that has no number.
            return int.Parse(Regex.Match(line, @"^(\d+)\.").Groups[1].Value);
        }

        public string Tap(string text) => Send(Line(text).ToString());

        /// <summary>
        /// The field is found by "{" plus its label, then "number value" is sent, such as "7
        /// 677000001".
        /// </summary>
        public string Type(string field, string value) => Send($"{Line("{" + field)} {value}");

        public void Has(string text) => Assert.True(Screen.Contains(text), $"'{text}' is not on the screen:\n{Screen}");

        // Adds this phone as a terminal, as OtherPage -> AddTerminalPage does, and signs in.
        public string SignIn(string tel = Tel, string pass = Pass)
        {
            AddTerminal(tel, pass);
            Type("Téléphone", tel);
            Type("Mot de passe", pass);
            return Tap("[Se connecter]");
        }

        public void AddTerminal(string tel = Tel, string pass = Pass, string cni = Cni)
        {
            Tap("[img:baseline_more_vert_white_24.png]");
            Tap("[button]");
            Type("Téléphone", tel);
            Type("Mot de passe", pass);
            Type("Numéro", cni);
            Tap("[Continuer]");
            // The OTP comes from the server for this number; the two OK taps dismiss the prompt
            // and then the result.
            Type("Code OTP", Bank.LastOtp(tel));
            Tap("[OK]");
            Tap("[OK]");
        }

        protected override void Dispose(bool disposing)
        {
            // "q" is queued as the last line, the head thread gets up to 10 seconds to end, and
            // only then is the server stopped.
            typed.Add("q");
            head.Join(10000);
            server.StopAsync().Wait();
            base.Dispose(disposing);
        }
    }
}
