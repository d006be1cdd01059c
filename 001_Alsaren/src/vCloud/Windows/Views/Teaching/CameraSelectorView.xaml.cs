using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
// using Alsaren.IUS.Common.Context; (declared nowhere; nothing is used from it)
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.vCloud.Common.Client.Shared.Managers;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Teaching.ViewModels;
using vCloud.Windows.Helpers;
using vCloud.Windows.Utilities;


namespace vCloud.Windows.Views.Teaching
{
	/// <summary>
	/// Camera selector view.
	/// </summary>
	public partial class CameraSelectorView : UserControl
	{
		/// <summary>
		/// The device manager.
		/// </summary>
		private readonly IDeviceManager _deviceManager;

		/// <summary>
		/// Initializes a new instance of the <see cref="CameraSelectorView"/> class.
		/// </summary>
	    public CameraSelectorView()
	    {
			InitializeComponent();

			_deviceManager = AppManager.Instance.GetManager<IDeviceManager>();
	    }

		/// <summary>
		/// Raises the close button click event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event.</param>
		private void OnCloseButtonClick(object sender, RoutedEventArgs e)
		{
			Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Raises the camera selector view is visible changed event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event.</param>
		private void CameraSelectorView_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	    {
		    // IsVisibleChanged fires on both showing and hiding, so the device lists are re-read
		    // each time.
		    _deviceManager.Refresh();
		    UpdateAudioDevices();
		    UpdateVideoDevices();
	    }

		/// <summary>
		/// Updates the audio devices.
		/// </summary>
		public void UpdateAudioDevices()
	    {
		    // The selection is captured before the reset, because clearing ItemsSource also clears
		    // it.
		    var oldSelectedItem = AudioComboBox.SelectedItem as AudioDeviceInfo;

		    // Setting null first makes the box rebuild its items even when the manager returns the
		    // same collection instance.
		    AudioComboBox.ItemsSource = null;
		    AudioComboBox.ItemsSource = _deviceManager.AudioDevices;

		    if (oldSelectedItem != null)
		    {
			    // The device is matched by Name rather than by reference, so a device still
			    // present after the refresh stays selected.
			    var newSelectedItem = AudioComboBox.Items.OfType<AudioDeviceInfo>().FirstOrDefault(d => d.Name == oldSelectedItem.Name);
			    AudioComboBox.SelectedItem = newSelectedItem;
		    }

		    // The selection falls back to the first device. An empty list leaves nothing selected.
		    if (AudioComboBox.SelectedItem == null)
		    {
			    AudioComboBox.SelectedItem = AudioComboBox.ItemsSource.OfType<AudioDeviceInfo>().FirstOrDefault();
		    }
	    }

		/// <summary>
		/// Updates the video devices.
		/// </summary>
		private void UpdateVideoDevices()
	    {
		    var oldSelectedItem = VideoComboBox.SelectedItem as VideoDeviceInfo;

		    VideoComboBox.ItemsSource = null;
		    VideoComboBox.ItemsSource = _deviceManager.VideoDevices;

		    if (oldSelectedItem != null)
		    {
			    // Restores the selection by name, as for the audio list.
			    var newSelectedItem = VideoComboBox.Items.OfType<VideoDeviceInfo>().FirstOrDefault(d => d.Name == oldSelectedItem.Name);
			    VideoComboBox.SelectedItem = newSelectedItem;
		    }

		    if (VideoComboBox.SelectedItem == null)
		    {
			    VideoComboBox.SelectedItem = VideoComboBox.ItemsSource.OfType<VideoDeviceInfo>().FirstOrDefault();
		    }
	    }

		/// <summary>
		/// Raises the play click event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event.</param>
		private async void OnPlayClick(object sender, RoutedEventArgs e)
		{
		    // Catching here keeps an exception in this async void handler from reaching the
		    // dispatcher unhandled. It is logged instead.
		    try
		    {
			    var viewModel = DataContext as LiveUsCoursePageViewModel;
			    if (viewModel != null)
			    {
			       // Before the course starts, the button only closes the panel. Afterwards, it
			       // toggles the stream source.
			       if(viewModel.IsStarted)
			       {
				      var window = this.FindVisualParent<LiveUsCourseWindow>();
				      if (window != null)
				      {
						    // The expander caption shows the current source. The translated
						    // CameraLive text means the camera is live, so the stream switches to
						    // screen; any other caption switches to camera.
						    if (window.ExpanderImageButton.Content == (object)TranslateHelper.Translate("CameraLive"))
						    {
							    window.SwitchToScreen();
						    }
						    else
						    {
							    window.SwitchToCamera();
						    }
				      } 
			       }
			       else
			       {
				    	Visibility = Visibility.Hidden;
			       }

			    }
		    }
		    catch (Exception ex)
		    {
			    Logger.WriteLineError($"LiveUsCourseWindow SwitchToCamera  error:{ex}");
		    }
		    
	    }
	}
}
