// Stands in for the Xamanimation package, which NuGet does not serve here: StoryBoard and FadeToAnimation,
// the members EnvoieVisaView.xaml uses.
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    public abstract class AnimationBase : BindableObject
    {
        /// <summary>
        /// These are plain properties here, where the package declares bindable ones, so XAML
        /// cannot bind Target or Duration.
        /// </summary>
        public VisualElement Target { get; set; }
        public string Duration { get; set; }
        public abstract Task Begin();
    }

    public class FadeToAnimation : AnimationBase
    {
        public double Opacity { get; set; }
        public override Task Begin() => Target.FadeTo(Opacity, uint.Parse(Duration));
    }

    [ContentProperty(nameof(Animations))]
    public class StoryBoard : AnimationBase
    {
        public List<AnimationBase> Animations { get; } = new List<AnimationBase>();

        public override async Task Begin()
        {
            foreach (var animation in Animations)
            {
                animation.Target = animation.Target ?? Target;
                await animation.Begin();
            }
        }
    }
}
