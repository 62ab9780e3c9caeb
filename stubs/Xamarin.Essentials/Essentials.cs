// Stands in for the device part of Xamarin.Essentials: only the members the app calls, done for the headless device.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        /// <summary>
        /// Values live in memory for this process only, unlike Xamarin.Essentials, which keeps them
        /// encrypted on the device across runs.
        /// </summary>
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static Task<string> GetAsync(string key) => Task.FromResult(values.TryGetValue(key, out var v) ? v : null);

        public static Task SetAsync(string key, string value)
        {
            values[key] = value;
            return Task.CompletedTask;
        }

        public static void RemoveAll() => values.Clear();
    }

    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            Console.Out.WriteLine("CLIPBOARD " + text);
            return Task.CompletedTask;
        }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 2);
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }
}
