/*
 * Window for the OB graph view model. The constructor attaches a new ObGraphWindowVm and registers
 * a mirror control under ObGraph with ImageStorager; OnClosed disposes the view model and removes
 * that registration. Date pickers commit their DataGrid cell when they lose focus. When a calendar
 * closes, the picker either uploads the chosen LMP or BBT date or reverts its text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using vCloud.Windows.Displayers.AlsarenDisplayer.Utilities;
using vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Measure;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.MeasureModule.View.OBGraphs;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.OBTables
{
	/// <summary>
	/// Interaction logic for OBGraphWindow.xaml
	/// </summary>
	public partial class OBGraphWindow : WorkstationWindow
	{
		public OBGraphWindow()
		{
			Resources["ItemsCountToLineVisibility"] = new ItemsCountToLineVisibilityConverter();
			InitializeComponent();
			this.CaptionElements = new FrameworkElement[] { Header };
			GenerateViewModel(new ObGraphWindowVm());
			// The mirror shares this window's DataContext, so it shows the same view model;
			// OnClosed removes the registration.
			ImageStorager.Instance.Register(ImageCategories.ObGraph, new OBGraphMirrorControl { DataContext = DataContext });
		}

		protected override void OnClosed(EventArgs e)
		{
			var data = DataContext as ObGraphWindowVm;
			data?.Dispose();
			ImageStorager.Instance.Unregister(ImageCategories.ObGraph);
			base.OnClosed(e);
		}


		private void DatePickerLostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			// Commits the cell edit of the enclosing DataGrid, so a typed date is kept when focus
			// leaves the picker.
			Utility.GetParentObject<DataGrid>((DependencyObject)sender).CommitEdit(DataGridEditingUnit.Cell, true);
		}

		/// <summary>
		/// Focus is queued at Background dispatcher priority, so it runs after higher-priority work
		/// such as the rest of loading and layout.
		/// </summary>
		private void OnTextBoxLoaded(object sender, RoutedEventArgs e)
		{
			((TextBox)sender).Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
				new Action<FrameworkElement>(control =>
				{
					control.Focus();
				}), sender);
		}
		/// <summary>
		/// Horizontal lines show for counts 3 or 4 and vertical ones for counts 2 to 4; other
		/// counts collapse, and an unparsable value or another parameter gives UnsetValue.
		/// </summary>
		internal class ItemsCountToLineVisibilityConverter : IValueConverter
		{
			public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				int count;
				if (int.TryParse(value.ToString(), out count))
				{
					if (parameter.ToString() == "Horizontal")
					{
						if (count == 3 || count == 4) return Visibility.Visible;
						else return Visibility.Collapsed;
					}
					else if (parameter.ToString() == "Vertical")
					{
						if (count == 2 || count == 3 || count == 4) return Visibility.Visible;
						else return Visibility.Collapsed;
					}
				}
				return DependencyProperty.UnsetValue;
			}

			public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				throw new NotSupportedException();
			}
		}

		private void TxtLMP_OnCalendarClosed(object sender, RoutedEventArgs e)
		{
			UpdateLMPBBT(txtLMP, GestationalAgeOrigin.LMP);
		}

		private void TxtBBT_OnCalendarClosed(object sender, RoutedEventArgs e)
		{
			UpdateLMPBBT(txtBBT, GestationalAgeOrigin.BBT);
		}

		/// <summary>
		/// A valid date is uploaded in UTC; a cleared or invalid date instead refreshes the text
		/// from its binding, which undoes the edit.
		/// </summary>
		private void UpdateLMPBBT(DatePicker datePicker, GestationalAgeOrigin gestationalAgeOrigin)
		{
			var vm = datePicker.DataContext as ObGraphViewModel;
			if (vm != null)
			{
				if (datePicker.SelectedDate.HasValue)
				{
					var utcLMP = datePicker.SelectedDate.Value.ToUniversalTime();
					if (PatientUtilities.ValidateLMPorBBT(vm.ExamDate.ToLocalTime(), datePicker.SelectedDate.Value))
					{
						vm.UploadOBInfo(gestationalAgeOrigin, utcLMP);
						return;
					}
				}
				datePicker.GetBindingExpression(DatePicker.TextProperty)?.UpdateTarget();
			}
		}
	}
}
