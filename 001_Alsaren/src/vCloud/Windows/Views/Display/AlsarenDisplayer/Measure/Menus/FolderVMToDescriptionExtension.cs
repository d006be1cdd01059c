/*
 * Converts a MeasureFolderViewModel to its Description for bindings, giving an empty string for
 * any other value or null; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Alsaren.Modules.MeasureModule.View.Menus;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.Menus
{
	[MarkupExtensionReturnType(typeof(IValueConverter))]
	public class FolderVMToDescriptionExtension : MarkupExtension, IValueConverter
	{
		private static FolderVMToDescriptionExtension _converter;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var folder = value as MeasureFolderViewModel;
			return folder != null ? folder.Description : string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// Every use in markup gets the same lazily created instance, which works because the
			// converter holds no per-binding state.
			return _converter ?? (_converter = new FolderVMToDescriptionExtension());
		}
	}
}
