/*
 * Supplies Xamarin.Forms value converters for XAML bindings. Comparison converters turn a bound
 * number, bool or string plus a ConverterParameter into a bool. Other converters test string
 * lengths, check for null or blank values, multiply a number, or pick a color from a value, a list
 * position or a binding context. Most accept the parameter either as a typed value or as text, and
 * numeric text is parsed with the invariant culture into a double. Most ConvertBack methods return
 * null, and two abstract bases let a converter serve as its own XAML markup extension.
 */
using System;
using System.Globalization;
using System.Text;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;


namespace de.brasavik.qualanor.aldaria.mobile.Views
{
    /// <summary>
    /// Returns a boxed bool saying whether the bound value equals ConverterParameter, after turning
    /// parameter text into a number or a bool where it can.
    /// </summary>
    public class IsEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value yields null rather than false, and a missing parameter returns the
            // value itself, so the target then receives whatever type was bound, not a bool.
            if (value == null) return null;
            if (parameter == null) return value;
            // A numeric parameter becomes a double before the true/false checks, unless the value
            // is a string, which is compared with the parameter's text.
            if (value is not string && parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            // Only after the numeric attempt are "true" and "false" (any casing) turned into
            // bools, so numeric text such as "1" stays a double and never becomes a bool.
            if (parameter is string && string.Equals((string)parameter, "true", StringComparison.InvariantCultureIgnoreCase)) parameter = true;
            if (parameter is string && string.Equals((string)parameter, "false", StringComparison.InvariantCultureIgnoreCase)) parameter = false;
            if (value is bool && parameter is bool) return (bool)value == (bool)parameter;
            if (value is int && parameter is int) return (int)value == (int)parameter;
            if (value is double && parameter is int) return (double)value == (int)parameter;
            // Mixed int and double pairs compare numerically: value 3 (int) with parameter "3"
            // becomes 3.0 above and this branch returns true, while parameter "3.5" returns false.
            if (value is int && parameter is double) return (int)value == (double)parameter;
            if (value is double && parameter is double) return (double)value == (double)parameter;
            // String values keep their parameter as text, and == on strings is ordinal and
            // case-sensitive, so "Abc" and "abc" differ.
            if (value is string && parameter is string) return (string)value == (string)parameter;
            // Any other combination, such as a bool value with a numeric parameter or a long
            // value, lands here.
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        /// <summary>
        /// One-way only; ConvertBack ignores its input and returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Mirrors IsEqualConverter step for step with the result negated, so the same parameter
    /// parsing and the same unsupported pairs apply; a null value still yields null, not true.
    /// </summary>
    public class IsNotEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (parameter == null) return value;
            if (value is not string && parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (parameter is string && string.Equals((string)parameter, "true", StringComparison.InvariantCultureIgnoreCase)) parameter = true;
            if (parameter is string && string.Equals((string)parameter, "false", StringComparison.InvariantCultureIgnoreCase)) parameter = false;
            if (value is bool && parameter is bool) return !((bool)value == (bool)parameter);
            if (value is int && parameter is int) return !((int)value == (int)parameter);
            if (value is double && parameter is int) return !((double)value == (int)parameter);
            if (value is int && parameter is double) return !((int)value == (double)parameter);
            if (value is double && parameter is double) return !((double)value == (double)parameter);
            if (value is string && parameter is string) return (string)value != (string)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Strict numeric ordering test of value against parameter; only int and double values are
    /// handled.
    /// </summary>
    public class IsLessThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (parameter == null) return value;
            // Unlike the equality converters, numeric text is parsed whatever the value type and
            // there is no true/false mapping, so a bool or string value with a non-null parameter
            // always ends at the throw.
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (value is int && parameter is int) return (int)value < (int)parameter;
            if (value is double && parameter is int) return (double)value < (int)parameter;
            // Example: value 4 with parameter "4.5" compares 4 < 4.5 and returns true.
            if (value is int && parameter is double) return (int)value < (double)parameter;
            if (value is double && parameter is double) return (double)value < (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Same parsing and null handling as IsLessThanConverter, but with an inclusive bound: value 5
    /// and parameter "5" return true.
    /// </summary>
    public class IsEqualOrLessThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (parameter == null) return value;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;

            if (value is int && parameter is int) return (int)value <= (int)parameter;
            if (value is double && parameter is int) return (double)value <= (int)parameter;
            if (value is int && parameter is double) return (int)value <= (double)parameter;
            if (value is double && parameter is double) return (double)value <= (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Strict counterpart of IsLessThanConverter: value 2.0 with parameter int 2 returns false,
    /// because equal values do not pass &gt;.
    /// </summary>
    public class IsGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (parameter == null) return value;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (value is int && parameter is int) return (int)value > (int)parameter;
            if (value is double && parameter is int) return (double)value > (int)parameter;
            if (value is int && parameter is double) return (int)value > (double)parameter;
            if (value is double && parameter is double) return (double)value > (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Inclusive greater-or-equal test with the same parse rules; parameter text that isn't a
    /// number, such as "abc", stays a string and triggers the NotImplementedException.
    /// </summary>
    public class IsEqualOrGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (parameter == null) return value;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;

            if (value is int && parameter is int) return (int)value >= (int)parameter;
            if (value is double && parameter is int) return (double)value >= (int)parameter;
            if (value is int && parameter is double) return (int)value >= (double)parameter;
            if (value is double && parameter is double) return (double)value >= (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Negates a bool in both directions; ConvertBackTo reuses ConvertFrom because negating twice
    /// restores the original value.
    /// </summary>
    public class InvertedBoolConverter : BaseConverter<bool, bool>
    {
        public override bool ConvertBackTo(bool value)
        {
            return ConvertFrom(value);
        }

        public override bool ConvertFrom(bool value)
        {
            return !value;
        }
    }

    /// <summary>
    /// Typed base for one-way converters: subclasses implement only ConvertFrom, while the explicit
    /// IValueConverter.Convert unboxes the bound value and ConvertBack refuses to run. Inheriting
    /// ValueConverterExtension lets a subclass be written directly as a XAML markup extension.
    /// </summary>
    public abstract class BaseNullableConverterOneWay<TFrom, TTo> : ValueConverterExtension, IValueConverter
    {

        public abstract TTo ConvertFrom(TFrom value);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Impossible to revert to original value. Consider setting BindingMode to OneWay.");
        }

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                // A null binding value is not rejected; ConvertFrom receives default(TFrom), which
                // is null for reference types and zero or false for value types, so
                // implementations must handle it.
                return ConvertFrom(default(TFrom));
            }
            else
            {
                TFrom tempValue;

                // Values of any other runtime type throw ArgumentException instead of being
                // coerced; for example, an int bound to a converter whose TFrom is string fails
                // here.
                if (value is TFrom)
                {
                    tempValue = (TFrom)value;
                }
                else
                {
                    throw new ArgumentException(string.Format("value needs to be of type {0}", typeof(TFrom)));
                }

                // The target type is checked only when TFrom is string; converters from other
                // types accept any targetType.
                if (targetType != typeof(TTo) && typeof(TFrom) == typeof(string))
                {
                    throw new ArgumentException(string.Format("targetType needs to be typeof {0}", typeof(TTo)));
                }

                return ConvertFrom(tempValue);
            }
        }
    }

    /// <summary>
    /// Lets a converter act as a XAML markup extension that provides itself as the IValueConverter,
    /// so it can be used inline in a binding's Converter; deriving from BindableObject allows
    /// bindable properties on it.
    /// </summary>
    public abstract class ValueConverterExtension : BindableObject, Xamarin.Forms.Xaml.IMarkupExtension<IValueConverter>
    {

        public IValueConverter ProvideValue(IServiceProvider serviceProvider)
        {
            // The cast requires the concrete subclass to implement IValueConverter; otherwise it
            // throws InvalidCastException.
            return (IValueConverter)this;
        }

        object Xamarin.Forms.Xaml.IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            // The non-generic interface member forwards to the generic one, so both XAML paths
            // return the same instance.
            return ((Xamarin.Forms.Xaml.IMarkupExtension<IValueConverter>)this).ProvideValue(serviceProvider);
        }
    }

    /// <summary>
    /// Tests whether a string is null, empty or whitespace; ConverterParameter is the result to
    /// report for a blank string, defaulting to true, so parameter false inverts the test.
    /// </summary>
    public class IsNullEmptyOrWhiteSpaceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? noValue = null;
            // noValue stays null when the parameter is a string that bool.TryParse rejects, such
            // as "yes"; a null value then returns null and a string value reaches the throw.
            if (parameter == null) noValue = true;
            else if (parameter is bool) noValue = (bool)parameter;
            else if (parameter is string && bool.TryParse((string)parameter, out bool boolResult)) noValue = boolResult;
            // A null value counts as blank, so the expected result is returned directly: true by
            // default, false with parameter false.
            if (value == null) return noValue;

            // Example: value " " with no parameter gives IsNullOrWhiteSpace true == true, so true;
            // with parameter false it gives false.
            if (value is string && noValue != null) return string.IsNullOrWhiteSpace((string)value) == noValue;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        /// <summary>
        /// Maps a bool back to a placeholder string, either null or "", chosen from the bool and
        /// the parameter; other value types or an unparseable parameter reach the throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            bool? noValue = null;
            if (parameter == null) noValue = true;
            else if (parameter is bool) noValue = (bool)parameter;
            else if (parameter is string && bool.TryParse((string)parameter, out bool boolResult)) noValue = boolResult;

            // With the default parameter true, true gives null and false gives the empty string;
            // parameter false swaps the two results.
            if (value is bool && noValue != null && (bool)value)
            {
                if (noValue == false) return "";
                return null;
            }
            if (value is bool && noValue != null && !(bool)value)
            {
                if (noValue == false) return null;
                return "";
            }
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
    }

    /// <summary>
    /// Reports whether the value is null, with the parameter as the answer for null: by default
    /// null gives true and anything else false, and parameter false or "False" inverts this.
    /// </summary>
    public class IsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? noValue = null;
            if (parameter == null) noValue = true;
            else if (parameter is bool) noValue = (bool)parameter;
            else if (parameter is string && bool.TryParse((string)parameter, out bool boolResult)) noValue = boolResult;
            if (value == null) return noValue;
            // An unparseable string parameter leaves noValue null, and the converter then returns
            // null for every value.
            return noValue == null ? null : (Boolean?)!noValue;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Chooses one of three colors from two flags. The value is text like "true|false", and the
    /// parameter lists three colors separated by '|', each a known name, an application resource
    /// key or a hex code.
    /// </summary>
    public class MultiBooleanColorSwitchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Non-string inputs fall back to Transparent rather than throwing.
            if (!(value is string) || !(parameter is string)) return Color.Transparent;
            string[] valueStrings = ((string)value).Split('|');
            bool[] valueBools = new bool[valueStrings.Length];
            int index = 0;
            // Each segment goes through Boolean.Parse, which throws FormatException for text other
            // than true or false, so a malformed value fails here before the length check.
            foreach(string valueString in valueStrings) {
                valueBools[index] = Boolean.Parse(valueStrings[index]);
                index++;
            };
            // Only exactly two flags and exactly three colors are accepted; a value like
            // "true|true|false" is parsed fully and then yields Transparent.
            if(valueBools.Length != 2) return Color.Transparent;
            string[] colorStrings = ((string)parameter).Split('|');
            if(colorStrings.Length != 3) return Color.Transparent;
            // All three names are resolved up front; a name with no known color or resource gives
            // null, and the chosen color is then read as hex instead.
            Color? colorT = this.GetKnownColor(colorStrings[0]);
            Color? colorF = this.GetKnownColor(colorStrings[1]);
            Color? colorF2 = this.GetKnownColor(colorStrings[2]);
            // The second flag takes priority: when it is false the second color wins whatever the
            // first flag is. Example with parameter "White|Black|Gray": "true|false" and
            // "false|false" give Black, "true|true" gives White, "false|true" gives Gray.
            if(!valueBools[1]) return colorF ?? Color.FromHex(colorStrings[1]);
            if(valueBools[0]) return colorT ?? Color.FromHex(colorStrings[0]);
            return colorF2 ?? Color.FromHex(colorStrings[2]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        /// <summary>
        /// Built-in names match case-insensitively and a blank name maps to Transparent; other
        /// names are looked up as keys in the application resources.
        /// </summary>
        private Color? GetKnownColor(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return Color.Transparent;
            if (string.Equals(name, "Transparent", StringComparison.InvariantCultureIgnoreCase)) return Color.Transparent;
            if (string.Equals(name, "White", StringComparison.InvariantCultureIgnoreCase)) return Color.White;
            if (string.Equals(name, "Black", StringComparison.InvariantCultureIgnoreCase)) return Color.Black;
            if (string.Equals(name, "Red", StringComparison.InvariantCultureIgnoreCase)) return Color.Red;
            if (string.Equals(name, "Gray", StringComparison.InvariantCultureIgnoreCase)) return Color.Gray;
            if (string.Equals(name, "DarkGray", StringComparison.InvariantCultureIgnoreCase)) return Color.DarkGray;
            if (string.Equals(name, "LightGray", StringComparison.InvariantCultureIgnoreCase)) return Color.LightGray;
            if (string.Equals(name, "WhiteSmoke", StringComparison.InvariantCultureIgnoreCase)) return Color.WhiteSmoke;
            // A resource that exists but isn't a Color becomes null through the as-cast, so the
            // caller falls back to Color.FromHex with the raw name.
            if (Application.Current.Resources.TryGetValue(name, out var color)) return color as Color?;
            return null;
        }
    }

    /// <summary>
    /// Multiplies a number by the parameter in Convert and divides by it in ConvertBack, so the two
    /// directions undo each other for double results.
    /// </summary>
    public class MultiplierConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (parameter == null) return value;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out Double noValue)) parameter = noValue;
            // An int times an int stays an int, while any double operand, including a parameter
            // parsed from text, makes the result a double: value 3 with parameter "1.5" gives 4.5.
            if (value is int && parameter is int) return (Int32)value * (Int32)parameter;
            if (value is double && parameter is int) return (Double)value * (Int32)parameter;
            if (value is int && parameter is double) return (Int32)value * (Double)parameter;
            if (value is double && parameter is double) return (Double)value * (Double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            if (parameter == null) return value;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out Double noValue)) parameter = noValue;
            // Int divided by int truncates and throws DivideByZeroException for 0, while double
            // division yields infinity or NaN instead. Example: value 7 with int parameter 2 gives
            // 3, but with text "2" it becomes 7 / 2.0 = 3.5.
            if (value is int && parameter is int) return (Int32)value / (Int32)parameter;
            if (value is double && parameter is int) return (Double)value / (Int32)parameter;
            if (value is int && parameter is double) return (Int32)value / (Double)parameter;
            if (value is double && parameter is double) return (Double)value / (Double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
    }

    /// <summary>
    /// Alternates row backgrounds in an SfListView passed as the ConverterParameter: the bound
    /// item's position in DisplayItems decides the color.
    /// </summary>
    public class IndexToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Positions 0, 2, 4 and so on get the first color; odd positions, a missing
            // DisplayItems list or a parameter that isn't an SfListView get the second.
            if (parameter is SfListView listView && listView?.DataSource?.DisplayItems != null && (listView.DataSource.DisplayItems.IndexOf(value) % 2) == 0) {
                return Color.FromHex("#eee");
            } else {
                return Color.FromHex("#400059A3");
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class CountToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Even integers, including 0 and negatives like -2, get the tinted color; odd integers
            // and any non-int value give Transparent.
            if (value is int intValue)
            {
                if ((intValue % 2) == 0) return Color.FromHex("D6E4E7");
            }
            return Color.Transparent;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class BindingContextEqualityToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that isn't a BindableObject, or one without a binding context, gives
            // Transparent.
            if (parameter is BindableObject bindableParameter && bindableParameter?.BindingContext != null)
            {
                // Both sides are typed object, so == compares references, and an equal but
                // distinct instance, such as a separately boxed number, gives Transparent.
                return value == bindableParameter.BindingContext ? Color.FromHex("008889") : Color.Transparent;
            }
            return Color.Transparent;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Compares the length of a string against the parameter. A null value counts as an empty
    /// string and a null parameter as 0, so with both missing the result is true.
    /// </summary>
    public class IsStringLengthEqualConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            if (parameter == null) parameter = 0;
            // Parameter text parses to double, so "3" compares 3 == 3.0; a non-string value such
            // as an int, or non-numeric parameter text, ends at the throw.
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (value is string && parameter is int) return ((string)value).Length == (int)parameter;
            if (value is string && parameter is double) return ((string)value).Length == (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Same defaults as IsStringLengthEqualConverter: "abc" with parameter "3" returns false
    /// because 3 &lt; 3 fails, and a null value with no parameter is also false.
    /// </summary>
    public class IsStringLengthLessThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            if (parameter == null) parameter = 0;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (value is string && parameter is int) return ((string)value).Length < (int)parameter;
            if (value is string && parameter is double) return ((string)value).Length < (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Inclusive form: a null value with no parameter returns true, since 0 &lt;= 0.
    /// </summary>
    public class IsStringLengthEqualOrLessThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            if (parameter == null) parameter = 0;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (value is string && parameter is int) return ((string)value).Length <= (int)parameter;
            if (value is string && parameter is double) return ((string)value).Length <= (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Fractional limits work because the parameter becomes a double: "abc" with "2.5" gives 3 &gt;
    /// 2.5, which is true.
    /// </summary>
    public class IsStringLengthGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            if (parameter == null) parameter = 0;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (value is string && parameter is int) return ((string)value).Length > (int)parameter;
            if (value is string && parameter is double) return ((string)value).Length > (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Inclusive lower bound; with the default parameter 0, every string, including a null value
    /// treated as "", returns true.
    /// </summary>
    public class IsStringLengthEqualOrGreaterThanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) value = "";
            if (parameter == null) parameter = 0;
            if (parameter is string && double.TryParse((string)parameter, NumberStyles.Float, CultureInfo.InvariantCulture, out double noValue)) parameter = noValue;
            if (value is string && parameter is int) return ((string)value).Length >= (int)parameter;
            if (value is string && parameter is double) return ((string)value).Length >= (double)parameter;
            throw new NotImplementedException(string.Format("Not implemented for ValueType {0} and ParameterType {1}", value.GetType(), parameter.GetType()));
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
