// Stands in for the Xamarin.CommunityToolkit package on this headless machine: Expander and the icon tint effect.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o, (View)n));
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        readonly StackLayout layout = new StackLayout();
        View content;

        public Expander() => base.Content = layout;

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

        void OnHeaderChanged(View oldHeader, View header)
        {
            if (oldHeader != null)
                layout.Children.Remove(oldHeader);
            if (header == null)
                return;
            // A tap on the header opens or closes.
            header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) });
            layout.Children.Insert(0, header);
        }

        // The content is in the view only while expanded.
        void UpdateContent()
        {
            if (content != null)
                layout.Children.Remove(content);
            // Content comes and goes at once with no animation, whereas the toolkit's Expander
            // animates opening and closing.
            content = IsExpanded ? ContentTemplate?.CreateContent() as View : null;
            if (content != null)
                layout.Children.Add(content);
        }
    }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class IconTintColorEffect
    {
        /// <summary>
        /// Only stores the color; the toolkit's effect also tints the icon of the view it is
        /// attached to.
        /// </summary>
        public static readonly BindableProperty TintColorProperty = BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), default(Color));

        public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);
    }
}
