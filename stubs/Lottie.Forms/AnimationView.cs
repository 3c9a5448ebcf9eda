// Stand-in for Lottie.Forms (AnimationView, RepeatMode): a plain view that "plays" an animation file by name; a
// play that does not repeat forever finishes after Duration and raises OnFinishedAnimation.
using System;
using Xamarin.Forms;

namespace Lottie.Forms
{
    /// <summary>How a finished animation goes on.</summary>
    public enum RepeatMode
    {
        Restart,
        Reverse,
        Infinite
    }

    /// <summary>
    /// Shows a Lottie animation. Setting <see cref="Animation"/> starts playing it; with any
    /// <see cref="RepeatMode"/> but Infinite the play ends after <see cref="Duration"/> on the UI
    /// thread, clears <see cref="IsPlaying"/> and raises <see cref="OnFinishedAnimation"/>.
    /// </summary>
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView), propertyChanged: (b, o, n) => ((AnimationView)b).OnAnimationChanged((string)n));

        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView), RepeatMode.Restart);

        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(AnimationView), false, propertyChanged: (b, o, n) => ((AnimationView)b).OnPlayingChanged((bool)n));

        int playCount;

        /// <summary>Raised when a play that does not repeat forever ends.</summary>
        public event EventHandler OnFinishedAnimation;

        /// <summary>Name of the animation file.</summary>
        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }

        public bool IsPlaying
        {
            get => (bool)GetValue(IsPlayingProperty);
            set => SetValue(IsPlayingProperty, value);
        }

        /// <summary>Length of one play.</summary>
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(1);

        void OnAnimationChanged(string animation)
        {
            if (animation == null)
                IsPlaying = false;
            else if (IsPlaying)
                OnPlayingChanged(true);
            else
                IsPlaying = true;
        }

        void OnPlayingChanged(bool playing)
        {
            int play = ++playCount;
            if (!playing)
                return;
            Device.StartTimer(Duration, () =>
            {
                if (play == playCount && IsPlaying && RepeatMode != RepeatMode.Infinite)
                {
                    IsPlaying = false;
                    OnFinishedAnimation?.Invoke(this, EventArgs.Empty);
                }
                return false;
            });
        }
    }
}
