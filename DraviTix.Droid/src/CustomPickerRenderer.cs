/*
 * Renders every Xamarin.Forms Picker on Android with no padding and a "picker_down" image as its
 * background, scaled and pinned to the right edge. OnElementChanged builds the background through
 * AddPickerStyles, which wraps GetDrawable's bitmap in a one-layer LayerDrawable.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.Core.Content;
using DraviTix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Picker), typeof(CustomPickerRenderer))]
namespace DraviTix.Droid
{
    public class CustomPickerRenderer : PickerRenderer
    {
        public CustomPickerRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (Control != null && Element != null)
            {
                Control.SetPadding(0, 0, 0, 0); // removes the extra padding  
                Control.Background = AddPickerStyles("picker_down");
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
            // The drawable is resolved by name at run time. The cast below requires the resource
            // to be a bitmap, otherwise it throws InvalidCastException.
            int id = Resources.GetIdentifier(imagePath, "drawable", Context.PackageName);
            Drawable btnDrawable = ContextCompat.GetDrawable(Context, id);
            Bitmap bitmap = ((BitmapDrawable)btnDrawable).Bitmap;
            var scaleSetValue = 40;//Set your image width

            // API levels below 28 get an 80×80 pixel icon and later levels get 40×40, so the size
            // is chosen by OS version rather than screen density.
            if ((int)Build.VERSION.SdkInt < 28)
                scaleSetValue = 80;
            else
                scaleSetValue = 40;
            var result = new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bitmap, scaleSetValue, scaleSetValue, true));
            // Right gravity keeps the bitmap at its own size at the right edge instead of
            // stretching it over the whole control.
            result.Gravity = Android.Views.GravityFlags.Right;
            return result;

        }
    }
}
