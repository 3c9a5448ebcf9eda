/*
 * Shows Android toast messages for shared code through IToast, using the application context so no
 * activity reference is needed. ShortShow and LongShow differ only in how long the toast stays on
 * screen.
 */
using DraviTix.NativeService;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(DraviTix.Droid.ToastService))]
namespace DraviTix.Droid
{
    public class ToastService : IToast
    {
        public void ShortShow(string message)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Short).Show();
        }

        public void LongShow(string message)
        {
            Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long).Show();
        }
    }
}
