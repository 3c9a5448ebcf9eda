/*
 * Renders every Xamarin.Forms Editor on Android with a transparent background, replacing the
 * native control's default background once the control exists.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DraviTix.Droid;
using Android.Content;
using Android.Graphics;

[assembly: ExportRenderer(typeof(Editor), typeof(CustomEditorRenderer))]
namespace DraviTix.Droid
{
    public class CustomEditorRenderer : EditorRenderer
    {
		public CustomEditorRenderer(Context context) : base(context)
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged(e);

			if(Element != null && Control != null)
            {
				Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
		}
	}
}
