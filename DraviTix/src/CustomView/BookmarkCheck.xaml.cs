/*
 * A toggle view that shows a bookmark image. A click flips the bindable IsChecked value, whose
 * change callback swaps the image file, and then raises CheckChanged with the new state. The
 * callback runs on every change of IsChecked, so bound or code-set values also update the image.
 * Only clicks raise CheckChanged.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix.CustomView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookmarkCheck : ContentView
    {

        /// <summary>
        /// Carries the state after the toggle, so handlers receive the new value.
        /// </summary>
        public event EventHandler<bool> CheckChanged;

        /// <summary>
        /// Event trigger on Change IsChecked
        /// </summary>
        static void OnCheckChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BookmarkCheck control = (BookmarkCheck)bindable;

            if (control != null)
            {
                // Reads the property instead of newValue; both agree because the callback runs
                // after the value is stored.
                if (control.IsChecked)
                {
                    control.btCheckBox.Source = ImageSource.FromFile("bookmark_on");
                }
                else
                {
                    control.btCheckBox.Source = ImageSource.FromFile("bookmark_off");
                }
            }
        }
        
        /// <summary>
        /// Property IsChecked, return true if user have checked
        /// </summary>
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Bindable Property IsChecked
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(BookmarkCheck),
                                                                        defaultBindingMode: BindingMode.TwoWay,
                                                                        propertyChanged: OnCheckChanged);

        
        public BookmarkCheck ()
		{
			InitializeComponent ();
		}

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // SetValue runs OnCheckChanged before returning, so the image has already changed when
            // CheckChanged fires.
            IsChecked = !IsChecked;

            if (CheckChanged != null)
                CheckChanged(this, IsChecked);
        }
    }
}
