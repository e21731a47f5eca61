// Stand-in for the Xceed WPF toolkit: plain working versions of the few controls and members the
// form builder uses (IntegerUpDown, ColorPicker, DateTimePicker, DateTimeFormat).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
	/// <summary>
	/// This stub has only Custom. The toolkit's DateTimeFormat also has named standard formats such
	/// as ShortDate and LongTime.
	/// </summary>
	public enum DateTimeFormat
	{
		Custom
	}

	/// <summary>
	/// A text box that holds a whole number no lower than Minimum; the Up and Down keys step it.
	/// </summary>
	public class IntegerUpDown : TextBox
	{
		public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue));
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown), new PropertyMetadata(null, OnValuePropertyChanged, CoerceValue));
		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(IntegerUpDown));

		public int Minimum
		{
			get { return (int)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public int? Value
		{
			get { return (int?)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public event RoutedPropertyChangedEventHandler<object> ValueChanged
		{
			add { AddHandler(ValueChangedEvent, value); }
			remove { RemoveHandler(ValueChangedEvent, value); }
		}

		private static object CoerceValue(DependencyObject d, object value)
		{
			int? number = (int?)value;
			return number.HasValue ? Math.Max(number.Value, ((IntegerUpDown)d).Minimum) : number;
		}

		private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			IntegerUpDown upDown = (IntegerUpDown)d;
			upDown.Text = e.NewValue?.ToString() ?? "";
			upDown.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			if (int.TryParse(Text, out int number))
			{
				Value = number;
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (e.Key == Key.Up || e.Key == Key.Down)
			{
				Value = (Value ?? 0) + (e.Key == Key.Up ? 1 : -1);
				e.Handled = true;
			}
		}
	}

	/// <summary>
	/// A drop-down list of the named colours in System.Windows.Media.Colors.
	/// </summary>
	public class ColorPicker : ComboBox
	{
		public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker), new PropertyMetadata(Colors.Transparent, OnSelectedColorPropertyChanged));
		public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

		public ColorPicker()
		{
			ItemsSource = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => (Color)p.GetValue(null)).Distinct().ToList();
			ItemTemplate = new DataTemplate { VisualTree = CreateSwatch() };
		}

		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		public event RoutedPropertyChangedEventHandler<Color> SelectedColorChanged
		{
			add { AddHandler(SelectedColorChangedEvent, value); }
			remove { RemoveHandler(SelectedColorChangedEvent, value); }
		}

		private static FrameworkElementFactory CreateSwatch()
		{
			FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Border));
			swatch.SetValue(Border.WidthProperty, 40.0);
			swatch.SetValue(Border.HeightProperty, 14.0);
			swatch.SetValue(Border.BorderBrushProperty, Brushes.Gray);
			swatch.SetValue(Border.BorderThicknessProperty, new Thickness(1));
			swatch.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding { Converter = new ColorToBrushConverter() });
			return swatch;
		}

		private static void OnSelectedColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ColorPicker picker = (ColorPicker)d;
			// A colour that is not in the list shows no selection.
			picker.SelectedIndex = picker.Items.IndexOf(e.NewValue);
			picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, SelectedColorChangedEvent));
		}

		protected override void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			base.OnSelectionChanged(e);
			if (SelectedItem is Color color)
			{
				SelectedColor = color;
			}
		}

		private class ColorToBrushConverter : System.Windows.Data.IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
			{
				return new SolidColorBrush((Color)value);
			}

			public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}
	}

	/// <summary>
	/// A text box that shows a date and time in FormatString and reads back what the user types.
	/// </summary>
	public class DateTimePicker : TextBox
	{
		/// <summary>
		/// The parsed date is private in this stub. The toolkit's DateTimePicker exposes it as the
		/// public nullable DateTime property Value.
		/// </summary>
		private DateTime? _value;

		/// <summary>
		/// This stub stores Format but never reads it, and the text always uses FormatString. In
		/// the toolkit, FormatString applies only when Format is Custom.
		/// </summary>
		public DateTimeFormat Format { get; set; }

		public string FormatString { get; set; }

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);
			if (DateTime.TryParseExact(Text, FormatString, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime exact) || DateTime.TryParse(Text, out exact))
			{
				_value = exact;
			}
			// Text that is no date falls back to the last good one.
			Text = _value?.ToString(FormatString, CultureInfo.CurrentCulture) ?? "";
		}
	}
}
