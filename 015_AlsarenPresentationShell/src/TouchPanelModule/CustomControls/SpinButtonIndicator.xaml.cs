/*
 * Provides a spin-button indicator control exposing an IsStucked flag that XAML, styles or
 * bindings can set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CustomControls
{
	/// <summary>
	/// Interaction logic for SpinButtonIndicator.xaml
	/// </summary>
	public partial class SpinButtonIndicator : UserControl
	{
		public bool IsStucked
		{
			get { return (bool)this.GetValue(IsStuckedProperty); }
			set { this.SetValue(IsStuckedProperty, value); }
		}
		/// <summary>
		/// Registered as a dependency property with default false, so IsStucked reads false until
		/// something sets it; the wrapper above only forwards to GetValue and SetValue.
		/// </summary>
		public static readonly DependencyProperty IsStuckedProperty = DependencyProperty.Register("IsStucked", typeof(bool), typeof(SpinButtonIndicator), new UIPropertyMetadata(false));
		public SpinButtonIndicator()
		{
			this.InitializeComponent();
		}
	}
}
