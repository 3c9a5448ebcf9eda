/*
 * Renders every Xamarin.Forms DatePicker on Android with no padding and a calendar image as its
 * background, scaled down and pinned to the right. Once the native control exists,
 * OnElementChanged calls AddPickerStyles, which wraps the bitmap from GetDrawable in a one-layer
 * LayerDrawable.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.Core.Content;
using DraviTix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DatePicker), typeof(CustomDatePickerRenderer))]
namespace DraviTix.Droid
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        public CustomDatePickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            // Control and Element can be null while the renderer is detached, so styling runs only
            // when both are present.
            if (Control != null && Element != null)
            {
                Control.SetPadding(0, 0, 0, 0); // removes the extra padding  
                Control.Background = AddPickerStyles("calendar");
            }
        }

        public LayerDrawable AddPickerStyles(string imagePath)
        {
            var drawables = new Drawable[] { GetDrawable(imagePath) };
            LayerDrawable layerDrawable = new LayerDrawable(drawables);
            return layerDrawable;
        }

        private BitmapDrawable GetDrawable(string imagePath)
        {
            // The drawable is looked up by name at run time, so "calendar" must exist as a
            // drawable in the app package. The cast below also requires it to be a bitmap,
            // otherwise it throws InvalidCastException.
            int id = Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);
            Drawable btnDrawable = ContextCompat.GetDrawable(Context, id);
            Bitmap bitmap = ((BitmapDrawable)btnDrawable).Bitmap;
            var scaleSetValue = 25;//Set your image width

            // Below API level 28 the icon is scaled to 50×50 pixels, and to 25×25 otherwise, so
            // the size follows the OS version rather than screen density.
            if ((int)Build.VERSION.SdkInt < 28)
                scaleSetValue = 50;
            else
                scaleSetValue = 25;
            var result = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bitmap, scaleSetValue, scaleSetValue, true));
            result.Gravity = Android.Views.GravityFlags.Right;
            return result;
        }
    }
}
