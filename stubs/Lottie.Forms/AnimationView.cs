// Stands in for Lottie.Forms' AnimationView: a plain Forms view that holds which animation it
// plays and whether it is playing (no animation is drawn here).
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>
    /// Keeps the animation settings as bindable properties that nothing in this stub reads back;
    /// PlayAnimation only raises the playing flag, which nothing here lowers again.
    /// </summary>
    public enum AnimationSource
    {
        AssetOrBundle
    }

    public enum RepeatMode
    {
        Infinite,
        Restart,
        Reverse
    }

    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView));

        public static readonly BindableProperty AnimationSourceProperty = BindableProperty.Create(nameof(AnimationSource), typeof(AnimationSource), typeof(AnimationView), AnimationSource.AssetOrBundle);

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(nameof(AutoPlay), typeof(bool), typeof(AnimationView), true);

        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        public static readonly BindableProperty RepeatCountProperty = BindableProperty.Create(nameof(RepeatCount), typeof(int), typeof(AnimationView), 0);

        public static readonly BindableProperty IsAnimationPlayingProperty = BindableProperty.Create(nameof(IsAnimationPlaying), typeof(bool), typeof(AnimationView), false);

        /// <summary>
        /// The animation file name (with AssetOrBundle).
        /// </summary>
        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource
        {
            get => (AnimationSource)GetValue(AnimationSourceProperty);
            set => SetValue(AnimationSourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }

        public int RepeatCount
        {
            get => (int)GetValue(RepeatCountProperty);
            set => SetValue(RepeatCountProperty, value);
        }

        public bool IsAnimationPlaying
        {
            get => (bool)GetValue(IsAnimationPlayingProperty);
            private set => SetValue(IsAnimationPlayingProperty, value);
        }

        /// <summary>
        /// Lottie.Forms plays the animation on the native view, but this stub only sets the flag
        /// and ignores RepeatMode and RepeatCount.
        /// </summary>
        public void PlayAnimation() => IsAnimationPlaying = true;
    }
}
