/*
 * Shows a checkbox whose checked state is a two-way bindable bool. Any change to that state swaps
 * the btCheckBox image between the checked and unchecked purple files. Tapping the image button
 * toggles the state and then raises CheckChanged with the new value.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix.CustomView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurpleCheckBox : ContentView
    {
        public event EventHandler<bool> CheckChanged; //External events

        //Declaration bindableProperties to reference external values ​​via parameters
        public bool IsChecked
        {
            get 
            { 
                return (bool)GetValue(IsCheckedProperty); 
            }
            set 
            { 
                SetValue(IsCheckedProperty, value); 
            }
        }
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(PurpleCheckBox), null, BindingMode.TwoWay, null, OnCheckChanged);


        //Constructor
        public PurpleCheckBox()
        {
            InitializeComponent();
        }


        private static void OnCheckChanged(BindableObject bindable, object oldValue, object newValue) //External function via bindableproperty
        {
            if (bindable is PurpleCheckBox checkBox)
            {//Swap display image if value change
                // IsChecked already holds the new value when this callback runs, so reading it
                // matches newValue.
                if (checkBox.IsChecked == true)
                    checkBox.btCheckBox.Source = ImageSource.FromFile("checked_purple");
                else
                    checkBox.btCheckBox.Source = ImageSource.FromFile("unchecked_purple");
            }
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Setting the property runs OnCheckChanged first, so the image is updated before
            // subscribers hear about it.
            IsChecked = !IsChecked;

            // Raised only on a tap, not when IsChecked is changed through code or a binding.
            CheckChanged?.Invoke(this, IsChecked);
        }
    }
}
