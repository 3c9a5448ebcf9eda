// Stand-in for Android.Views and Android.Graphics (colours, paints, bitmaps, drawables) of Xamarin.Android: what the
// four renderers set on their native controls; nothing is drawn.
using System;
using System.IO;
using Android.Content;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Top = 48,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1,
    }

    public enum Keycode
    {
        Del = 67,
    }

    /// <summary>A key press.</summary>
    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    /// <summary>A native view: background, padding, key events.</summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Content.Res.Resources Resources => Context.Resources;

        public Graphics.Drawables.Drawable Background { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            (PaddingLeft, PaddingTop, PaddingRight, PaddingBottom) = (left, top, right, bottom);
        }

        public void SetBackgroundColor(Graphics.Color color)
        {
            Background = new Graphics.Drawables.ColorDrawable(color);
        }

        /// <summary>Handles a key press; true when it was used.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e) => false;
    }

    /// <summary>A view holding other views; key events go to its focused child.</summary>
    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        protected View FocusedChild { get; set; }

        public override bool DispatchKeyEvent(KeyEvent e) => FocusedChild?.DispatchKeyEvent(e) ?? false;
    }
}

namespace Android.Graphics
{
    /// <summary>An ARGB colour.</summary>
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }

        public static Color Transparent => new Color(0);

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var hex = colorString.TrimStart('#');
            if (hex.Length != 6 && hex.Length != 8)
                throw new ArgumentException("Unknown color");
            // Only hex strings are parsed in this stub; Android's parseColor also accepts colour
            // names such as red or gray, which this stub rejects with an ArgumentException.
            var value = Convert.ToUInt32(hex, 16);
            return new Color((int)(hex.Length == 6 ? value | 0xFF000000 : value));
        }
    }

    /// <summary>How a shape is drawn.</summary>
    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }

        public Style CurrentStyle { get; private set; } = Style.Fill;

        public void SetStyle(Style style) => CurrentStyle = style;

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
        }
    }

    /// <summary>A bitmap: only its pixel size is kept.</summary>
    public class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// The source and the filter flag are ignored and only the new size is kept, whereas
        /// Android returns a bitmap holding the source's pixels scaled to that size.
        /// </summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);

        /// <summary>Reads the size from a PNG file's header.</summary>
        internal static Bitmap FromPng(string path)
        {
            var header = new byte[24];
            using (var file = File.OpenRead(path))
                if (file.Read(header, 0, 24) < 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
                    throw new Java.Lang.Exception("Not a PNG: " + path);
            return new Bitmap(BigEndian(header, 16), BigEndian(header, 20));
        }

        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>Something that can be drawn.</summary>
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public Views.GravityFlags Gravity { get; set; }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = (Drawable[])layers.Clone();
        }

        public int NumberOfLayers => layers.Length;

        public Drawable GetDrawable(int index) => layers[index];
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shapes.Shape shape)
        {
            Shape = shape;
        }

        public Shapes.Shape Shape { get; }

        public Paint Paint { get; } = new Paint();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape : Java.Lang.Object
    {
    }

    public class RectShape : Shape
    {
    }
}
