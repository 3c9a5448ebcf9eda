using System;
using System.Globalization;
using System.Linq;
using DraviTix.Util;
using Xamarin.Forms;

namespace DraviTix.Converters
{
    /// <summary>
    /// Shows a phone number with hyphens (TextExtensions.ToTelFormat).
    /// </summary>
    public class TelFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string).ToTelFormat();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => (value as string).RemoveHyphen();
    }

    /// <summary>
    /// Customer name with the department in brackets: values (CustName, DeptName). Null without a
    /// customer name, so TargetNullValue shows.
    /// </summary>
    public class MultiCustNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string name = values?.ElementAtOrDefault(0) as string;
            string dept = values?.ElementAtOrDefault(1) as string;
            if (string.IsNullOrWhiteSpace(name)) return null;
            return string.IsNullOrWhiteSpace(dept) ? name : $"{name} ({dept})";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Customer name followed by the person in charge: values (CustName, ChargeName). Null without a
    /// customer name, so TargetNullValue shows.
    /// </summary>
    public class MultiChargeNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string name = values?.ElementAtOrDefault(0) as string;
            string charge = values?.ElementAtOrDefault(1) as string;
            if (string.IsNullOrWhiteSpace(name)) return null;
            return string.IsNullOrWhiteSpace(charge) ? name : $"{name} {charge}";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The card's alias, else its last four digits: values (CardEndNumber, CardAlias).
    /// </summary>
    public class MultiCardAliasConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string endNumber = values?.ElementAtOrDefault(0) as string;
            string alias = values?.ElementAtOrDefault(1) as string;
            return string.IsNullOrWhiteSpace(alias) ? endNumber : alias;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Blanks the padding entries of the date/time wheels (an empty DateTime, a negative number);
    /// any other value passes unchanged to the binding's StringFormat.
    /// </summary>
    public class DateTimeSelectorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date && date == default(DateTime)) return null;
            if (value is int number && number < 0) return null;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A mileage amount as text with thousands separators; an earning gets a plus sign, a
    /// deduction keeps its minus (e.g. "+1,000", "-2,500").
    /// </summary>
    public class MileageStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int amount)
                return amount > 0 ? $"+{amount:n0}" : $"{amount:n0}";
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The order state code as its name (CodeExtensions.CodeToOrderState), e.g. "30" as "완료".
    /// </summary>
    public class OrderStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string).CodeToOrderState();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The last part of a packed dong ("급송/역삼동" as "역삼동", TextExtensions.ToSingleDong).
    /// </summary>
    public class SingleDongConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (value as string).ToSingleDong();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// A place of the order history: values (place, dong); the place name, else its single dong.
    /// </summary>
    public class MultiUsedDongConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string place = values?.ElementAtOrDefault(0) as string;
            string dong = values?.ElementAtOrDefault(1) as string;
            return string.IsNullOrWhiteSpace(place) ? dong.ToSingleDong() : place;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
