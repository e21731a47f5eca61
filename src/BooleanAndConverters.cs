/*
 * Maps a boolean to one of two values of any type for WPF bindings. True gives True, and anything
 * else, including false, null or a non-bool, gives False. ConvertBack returns true only for a
 * value equal to True. The two sealed subclasses fix the pair to Visible/Collapsed or its reverse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Telranor.Forms
{
	public class BooleanConverter<T> : IValueConverter
	{
		public BooleanConverter(T trueValue, T falseValue)
		{
			True = trueValue;
			False = falseValue;
		}

		public T True { get; set; }
		public T False { get; set; }

		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is bool && (bool)value ? True : False;
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value of another type, or null, gives false.
			return value is T && EqualityComparer<T>.Default.Equals((T)value, True);
		}
	}

	public sealed class BoolToVisibilityConverter : BooleanConverter<System.Windows.Visibility>
	{
		public BoolToVisibilityConverter() :
			base(System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed)
		{ }
	}

	public sealed class InvertedBoolToVisibilityConverter : BooleanConverter<System.Windows.Visibility>
	{
		public InvertedBoolToVisibilityConverter() :
			base(System.Windows.Visibility.Collapsed, System.Windows.Visibility.Visible)
		{ }
	}
}
