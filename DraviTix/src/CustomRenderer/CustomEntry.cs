/*
 * Extends the Xamarin.Forms Entry with bindable border settings, a backspace event and an
 * IsMaxReached flag that is recomputed after every text change. The event fires only when
 * OnBackspacePressed is called, and this class never calls it itself.
 */
namespace DraviTix.CustomRenderer
{
    using System;
    using Xamarin.Forms;

    public class CustomEntry : Entry
    {

        public delegate void BackspaceEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised with null event arguments, so handlers must not read them.
        /// </summary>
        public event BackspaceEventHandler OnBackspace;

        public EBorderLine BorderLine
        {
            get { return (EBorderLine)GetValue(BorderLineProperty); }
            set { SetValue(BorderLineProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public bool IsMaxReached
        {
            get { return (bool)GetValue(IsMaxReachedProperty); }
            set { SetValue(IsMaxReachedProperty, value); }
        }


        public static BindableProperty BorderLineProperty = BindableProperty.Create("BorderLine", typeof(EBorderLine), typeof(CustomEntry), EBorderLine.NONE);

        public static BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomEntry), Color.Default);

        public static BindableProperty IsMaxReachedProperty = BindableProperty.Create("IsMaxReached", typeof(bool), typeof(CustomEntry), false);

        public void OnBackspacePressed()
        {
            OnBackspace?.Invoke(this, null);
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            base.OnTextChanged(oldValue, newValue);

            if (IsVisible)
            {
                // Null text counts as length zero; the flag is true only at exactly MaxLength, so
                // with MaxLength 5 the fifth character sets it and deleting one clears it.
                IsMaxReached = (this.Text ?? string.Empty).Length.Equals(MaxLength);
            }
            else
            {
                // A hidden entry always reports the maximum as reached, whatever its text.
                IsMaxReached = true;
            }
         
        }
    }
}
