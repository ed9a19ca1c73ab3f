/*
 * Negates a bool in both binding directions, so a WPF binding can show the inverse of a bool
 * source and write the inverse back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LanvaVan.MelnoFen.Lib {

	[ValueConversion(typeof(Boolean), typeof(Boolean))]
	public sealed class BooleanNegationConverter : IValueConverter {

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return !(bool)value;
		}

	}

}
