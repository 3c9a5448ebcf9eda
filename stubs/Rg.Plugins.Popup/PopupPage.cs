// Stand-in for Rg.Plugins.Popup (PopupPage, MoveAnimation, MoveAnimationOptions): a ContentPage shown above the
// current page by the popup stack.
using System;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown over the app. The back key and a tap on the dimmed background close it
    /// unless an override keeps it open.
    /// </summary>
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasKeyboardOffsetProperty = BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasSystemPaddingProperty = BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public PopupPage()
        {
            BackgroundColor = Color.FromHex("#80000000");
        }

        /// <summary>Raised when the background around the popup is tapped.</summary>
        public event EventHandler BackgroundClicked;

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }

        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        /// <summary>
        /// A tap on the background (the screen's hook): raises <see cref="BackgroundClicked"/> and
        /// closes the popup when <see cref="OnBackgroundClicked"/> says so.
        /// </summary>
        public void SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked())
                PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>Returns true to close the popup; by default <see cref="CloseWhenBackgroundIsClicked"/>.</summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        /// <summary>The back key is not handled here, so the popup closes.</summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>Side a popup slides from or to.</summary>
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>Slide in/out animation (kept as data; nothing is drawn).</summary>
    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }

        public MoveAnimationOptions PositionOut { get; set; }
    }
}
