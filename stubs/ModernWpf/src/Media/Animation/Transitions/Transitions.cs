// Stand-in for the blur transition of the customised ModernWpf (outside code, not served here):
// Transitions.Blur/SetBlur, BlurParams, IBlurParams, TransitionOn. Setting the blur animates a
// BlurEffect on the element from From to To over Duration milliseconds.
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace ModernWpf.Media.Animation.Transitions
{
    /// <summary>The input the blur belongs to; the stand-in runs it when it is set.</summary>
    public enum TransitionOn
    {
        Click,
        PointerDown
    }

    public interface IBlurParams
    {
        double Duration { get; }
        double From { get; }
        double To { get; }
        TransitionOn TransitionOn { get; }
    }

    public class BlurParams : IBlurParams
    {
        public double Duration { get; set; }
        public double From { get; set; }
        public double To { get; set; }
        public TransitionOn TransitionOn { get; set; }
    }

    public static class Transitions
    {
        public static readonly DependencyProperty BlurProperty = DependencyProperty.RegisterAttached(
            "Blur", typeof(IBlurParams), typeof(Transitions), new PropertyMetadata(null, OnBlurChanged));

        public static IBlurParams? GetBlur(UIElement element) => (IBlurParams?)element.GetValue(BlurProperty);

        public static void SetBlur(UIElement element, IBlurParams? value) => element.SetValue(BlurProperty, value);

        private static void OnBlurChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element || e.NewValue is not IBlurParams blur)
                return;

            if (element.Effect is not BlurEffect effect)
                element.Effect = effect = new BlurEffect { Radius = 0 };

            effect.BeginAnimation(BlurEffect.RadiusProperty,
                new DoubleAnimation(blur.From, blur.To, TimeSpan.FromMilliseconds(blur.Duration)));
        }
    }
}
