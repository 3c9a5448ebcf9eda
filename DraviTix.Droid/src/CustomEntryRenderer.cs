/*
 * Renders the app's CustomEntry on Android: draws its border from BorderLine, applies uniform
 * padding and maps horizontal text alignment onto native gravity. It also watches Delete key
 * presses so the element can react to backspace on an empty field.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DraviTix.Droid;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics.Drawables;
using Android.Graphics;

[assembly: ExportRenderer(typeof(DraviTix.CustomRenderer.CustomEntry), typeof(CustomEntryRenderer))]
namespace DraviTix.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
		public CustomEntryRenderer(Context context) : base(context)
		{

		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			var element = Element as DraviTix.CustomRenderer.CustomEntry;
			if(Control != null && element != null)
            {
				// NONE clears the background and LINE draws a gray stroked rectangle. Any other
				// value leaves the native background unchanged.
				switch (element.BorderLine)
				{
					case DraviTix.CustomRenderer.EBorderLine.NONE:
						Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
						break;
					case DraviTix.CustomRenderer.EBorderLine.LINE:
						{
							var rectShape = new ShapeDrawable(new RectShape());
							rectShape.Paint.Color = Android.Graphics.Color.ParseColor("#979797");
							rectShape.Paint.SetStyle(Paint.Style.Stroke);
							Control.Background = rectShape;
						}
						break;
				}

				// Padding is 20 pixels on every side, applied whatever the border style.
				Control.SetPadding(20, 20, 20, 20);

				// Start and End keep the text vertically centered and move it only horizontally.
				// Center centers it on both axes.
				switch (element.HorizontalTextAlignment)
				{
					case Xamarin.Forms.TextAlignment.Start:
						Control.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
						break;
					case Xamarin.Forms.TextAlignment.Center:
						Control.Gravity = GravityFlags.Center;
						break;
					case Xamarin.Forms.TextAlignment.End:
						Control.Gravity = GravityFlags.CenterVertical | GravityFlags.Right;
						break;
				}
			}
		}

		public override bool DispatchKeyEvent(KeyEvent e)
		{
			// This fires only on key-down of Delete while the text is empty or whitespace, so
			// OnBackspacePressed runs when there is nothing left to delete. The event is still
			// passed on to the base handler afterwards.
			if (e.Action == KeyEventActions.Down && e.KeyCode == Keycode.Del && string.IsNullOrWhiteSpace(Control.Text))
			{
				var obj = Element as DraviTix.CustomRenderer.CustomEntry;
				obj.OnBackspacePressed();
			}
			return base.DispatchKeyEvent(e);
		}
    }
}
