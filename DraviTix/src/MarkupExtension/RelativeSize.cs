using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DraviTix.MarkupExtension
{
    /// <summary>
    /// A size given for the 411.43dp base screen, scaled by App.SizeRatio to the current screen:
    /// {ext:RelativeSize 14} or {ext:RelativeSize Size=14}.
    /// </summary>
    [ContentProperty(nameof(Size))]
    public class RelativeSize : IMarkupExtension<double>
    {
        public double Size { get; set; }

        public double ProvideValue(IServiceProvider serviceProvider) => Size * App.SizeRatio;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    /// <summary>
    /// A thickness given for the 411.43dp base screen, scaled by App.SizeRatio:
    /// {ext:RelativeThick Thick='20,16'}, or positional {ext:RelativeThick 20, 16} and
    /// {ext:RelativeThick 18 0 0 0}.
    /// </summary>
    [ContentProperty(nameof(Values))]
    public class RelativeThick : IMarkupExtension<Thickness>
    {
        readonly List<string> values = new List<string>();

        public Thickness Thick { get; set; }

        /// <summary>
        /// Positional numbers. XAML sets the content property once per comma-separated piece, so
        /// each piece is appended; one, two or four numbers in all, separated by commas or spaces.
        /// </summary>
        public string Values
        {
            get => string.Join(" ", values);
            set => values.Add(value);
        }

        public Thickness ProvideValue(IServiceProvider serviceProvider)
        {
            Thickness thick = values.Count > 0 ? Parse(Values) : Thick;
            double r = App.SizeRatio;
            return new Thickness(thick.Left * r, thick.Top * r, thick.Right * r, thick.Bottom * r);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        static Thickness Parse(string text)
        {
            var v = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => double.Parse(x, NumberStyles.Number, CultureInfo.InvariantCulture)).ToArray();
            switch (v.Length)
            {
                case 1: return new Thickness(v[0]);
                case 2: return new Thickness(v[0], v[1]);
                case 4: return new Thickness(v[0], v[1], v[2], v[3]);
            }
            throw new InvalidOperationException($"Cannot convert \"{text}\" into Thickness");
        }
    }

    /// <summary>
    /// A plain value of a system type, e.g. {ext:SystemType Int=0} for a converter parameter.
    /// </summary>
    public class SystemTypeExtension : IMarkupExtension
    {
        public int Int { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) => Int;
    }
}
