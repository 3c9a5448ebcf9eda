// Stand-in for Xamarin.CommunityToolkit (Converters): the value converters DraviTix uses in XAML (also as markup
// extensions) and in code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.ObjectModel")]

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>A one-way converter usable as a markup extension (<c>{xct:SomeConverter}</c>).</summary>
    public abstract class ValueConverterExtension : BindableObject, IMarkupExtension<IValueConverter>, IValueConverter
    {
        public IValueConverter ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>True for a non-empty string or any other non-null value.</summary>
    public class IsNotNullOrEmptyConverter : ValueConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? !string.IsNullOrEmpty(text) : value != null;
        }
    }

    /// <summary>True for null or an empty string.</summary>
    public class IsNullOrEmptyConverter : ValueConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? string.IsNullOrEmpty(text) : value == null;
        }
    }

    /// <summary>An int to bool: 0 is false, anything else true.</summary>
    public class IntToBoolConverter : ValueConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int number && number != 0;
        }
    }

    /// <summary>True when the value equals the parameter.</summary>
    public class EqualConverter : ValueConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Equals(value, parameter);
        }
    }

    /// <summary>A bool to <see cref="TrueObject"/> or <see cref="FalseObject"/>.</summary>
    public class BoolToObjectConverter : ValueConverterExtension
    {
        public object TrueObject { get; set; }

        public object FalseObject { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? TrueObject : FalseObject;
        }
    }

    /// <summary>
    /// Compares the value with <see cref="ComparingValue"/>; gives <see cref="TrueObject"/> /
    /// <see cref="FalseObject"/> when both are set, else the bool.
    /// </summary>
    public class CompareConverter : ValueConverterExtension
    {
        /// <summary>How the value is compared.</summary>
        public enum OperatorType
        {
            NotEqual,
            Smaller,
            SmallerOrEqual,
            Equal,
            Greater,
            GreaterOrEqual
        }

        public OperatorType ComparisonOperator { get; set; }

        public IComparable ComparingValue { get; set; }

        public object TrueObject { get; set; }

        public object FalseObject { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int order = ((IComparable)value).CompareTo(ComparingValue);
            bool result = ComparisonOperator switch
            {
                OperatorType.NotEqual => order != 0,
                OperatorType.Smaller => order < 0,
                OperatorType.SmallerOrEqual => order <= 0,
                OperatorType.Equal => order == 0,
                OperatorType.Greater => order > 0,
                _ => order >= 0
            };
            if (TrueObject != null && FalseObject != null)
                return result ? TrueObject : FalseObject;
            return result;
        }
    }

    /// <summary>Runs its converters one after another, each on the last one's result, all with the same parameter.</summary>
    public class MultiConverter : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>How many bool values must be true.</summary>
    public enum MultiBindingCondition
    {
        None,
        All,
        Any,
        Exact,
        GreaterThan,
        LessThan
    }

    /// <summary>Turns several bools into one by <see cref="ConditionType"/> (Exact/GreaterThan/LessThan use <see cref="Count"/>).</summary>
    public class VariableMultiValueConverter : IMultiValueConverter
    {
        public MultiBindingCondition ConditionType { get; set; }

        public int Count { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return false;
            int trues = values.Count(v => v is bool b && b);
            return ConditionType switch
            {
                MultiBindingCondition.None => trues == 0,
                MultiBindingCondition.All => trues == values.Length,
                MultiBindingCondition.Any => trues > 0,
                MultiBindingCondition.Exact => trues == Count,
                MultiBindingCondition.GreaterThan => trues > Count,
                _ => trues < Count
            };
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
