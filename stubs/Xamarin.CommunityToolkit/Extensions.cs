// Stands in for the Xamarin.CommunityToolkit package on this headless machine: {xct:Translate} and ColorTo.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Xamarin.CommunityToolkit.Extensions
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        /// <summary>
        /// There is no StringFormat here, unlike the toolkit's TranslateExtension; the binding
        /// reads the resource through the manager's indexer.
        /// </summary>
        public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
            new Binding($"[{Text}]", BindingMode.OneWay, source: LocalizationResourceManager.Current);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public static class ColorAnimationExtensions
    {
        public static Task<bool> ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length = 250, Easing easing = null)
        {
            Color transform(double t) => Color.FromRgba(
                fromColor.R + t * (toColor.R - fromColor.R),
                fromColor.G + t * (toColor.G - fromColor.G),
                fromColor.B + t * (toColor.B - fromColor.B),
                fromColor.A + t * (toColor.A - fromColor.A));
            var tcs = new TaskCompletionSource<bool>();
            self.Animate(nameof(ColorTo), transform, callback, 16, length, easing, (v, cancelled) => tcs.SetResult(cancelled));
            return tcs.Task;
        }
    }
}
