/*
 * Holds the state of a floating results window: the corner it sits in, its maximum size, and the
 * results list it shows. The constructor creates the results view model and sets IsActive, which
 * subscribes it to the measure manager's node changes. It also sets the maximum size to the 500 by
 * 480 defaults. AlignmentCommand moves the window from corner to corner, and ExpanderCommand
 * switches between NaN limits and the default height.
 */
using System.Windows;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace vCloud.Windows.Displayers.CarotidDisplayer.ViewModels.Results
{
    public class CarotidResultWindowViewModel : ViewModel
    {        
        private double _maxWidth;
        private double _maxHeight;        
        /// <summary>
        /// These are the default limits: 500 wide and 480 high, applied at construction, with the
        /// height reapplied on collapse.
        /// </summary>
        private double _defaultMaxWidth = 500;
        private  double _defaultMaxHeight = 480;

        public CarotidResultsControlViewModel Results { get; }
        public ICommand AlignmentCommand { get; }
        public ToggleCommand ExpanderCommand { get; }
        private HorizontalAlignment _horizontalAlignment;
        public System.Windows.HorizontalAlignment HorizontalAlignment
        {
            get => _horizontalAlignment;
            set
            {
                if (_horizontalAlignment != value)
                {
                    _horizontalAlignment = value;
                    OnPropertyChanged(nameof(HorizontalAlignment));
                }
            }
        }
         
        private VerticalAlignment _verticalAlignment;
        public VerticalAlignment VerticalAlignment
        {
            get => _verticalAlignment;
            set
            {
                if (_verticalAlignment != value)
                {
                    _verticalAlignment = value;
                    OnPropertyChanged(nameof(VerticalAlignment));
                }
            }
        }
        
        /// <summary>
        /// The private setter raises a change notice on every assignment, even when the value is
        /// equal; the same holds for MaxHeight.
        /// </summary>
        public double MaxWidth
        {
            get => _maxWidth;
            private set
            {
                _maxWidth = value;
                OnPropertyChanged(() => MaxWidth);
            }
        }

        public double MaxHeight
        {
            get => _maxHeight;
            private set
            {
                _maxHeight = value;
                OnPropertyChanged(() => MaxHeight);
            }
        }

        public CarotidResultWindowViewModel()
        {
            Results = new CarotidResultsControlViewModel();
            AlignmentCommand = new ButtonCommand(OnExecuteAlignment, "Alignment");
            ExpanderCommand =  new ToggleCommand(OnExecuteExpander, "ExpandResult");
            MaxHeight = _defaultMaxHeight;
            MaxWidth = _defaultMaxWidth;
            Results.IsActive = true;
        }

        /// <summary>
        /// The command flips its own IsChecked state. Checking it sets both limits to NaN.
        /// Unchecking it restores MaxHeight to 480 but leaves MaxWidth at whatever the last expand
        /// set.
        /// </summary>
        private void OnExecuteExpander(object obj)
        {
            ExpanderCommand.IsChecked = !ExpanderCommand.IsChecked;
            if (ExpanderCommand.IsChecked)
            {
                MaxWidth = double.NaN;
                MaxHeight = double.NaN;
            }
            else
            {
                MaxHeight = _defaultMaxHeight;
            }
        }

        /// <summary>
        /// The enum defaults are Left and Top, so the first press moves the window to Left/Bottom,
        /// then to Right/Bottom, then Right/Top, then back to Left/Top. Any other value, such as
        /// Center or Stretch, matches no case and leaves both alignments unchanged.
        /// </summary>
        private void OnExecuteAlignment(object obj)
        {
            //(左上=>左下=>右下=>右上)逆时针移动
            switch (HorizontalAlignment)
            {
                case System.Windows.HorizontalAlignment.Left:
                    switch (VerticalAlignment)
                    {
                        case System.Windows.VerticalAlignment.Top:
                            VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                            break;
                        case System.Windows.VerticalAlignment.Bottom:
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                            break;
                    }

                    break;
                case System.Windows.HorizontalAlignment.Right:
                    switch (VerticalAlignment)
                    {
                        case System.Windows.VerticalAlignment.Bottom:
                            VerticalAlignment = System.Windows.VerticalAlignment.Top;
                            break;
                        case System.Windows.VerticalAlignment.Top:
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                            break;
                    }

                    break;
            }
        }
    }

}
