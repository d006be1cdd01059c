/*
 * Full-screen touch test grid. The constructor fills a UniformGrid with rows × columns buttons,
 * each captioned with its own position, and registers the window with MonitorConfiguration.
 * UpdateLocation then stretches the window over the secondary monitor's bounds. Tapping a cell
 * gives normal button feedback, and no action is attached to any cell here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Services.StorageVolumeService.Utilities;

namespace Alsaren.Presentation.Shell.SystemSettingModule
{
    /// <summary>
    /// TouchDiagnosticWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TouchDiagnosticWindow : Window, ILocationUpdater
    {
        public TouchDiagnosticWindow(int rows, int columns)
        {
            InitializeComponent();
            MonitorConfiguration.AddWindow(this);
            UniformGrid.Rows = rows;
            UniformGrid.Columns = columns;
            for (var i = 0; i < rows; ++i)
            {
                for (var j = 0; j < columns; ++j)
                {
                    // Both branches add the same kind of button, so the top-right cell is built
                    // like every other cell.
                    if(i == 0 && j == columns - 1)
                        UniformGrid.Children.Add(new TestButton(i, j));
                    else
                        UniformGrid.Children.Add(new TestButton(i, j));
                }
            }

        }

        void ILocationUpdater.UpdateLocation()
        {
            // Without a secondary monitor, the window keeps its current position and size.
            if(MonitorConfiguration.SecondaryMonitor!=null){
                var rect = MonitorConfiguration.SecondaryMonitor.Bounds;
                Left = rect.X;
                Top = rect.Y;
                Width = rect.Width;
                Height = rect.Height;
            }
        }

        class TestButton : Button
        {
            private readonly Action _action;

            /// <summary>
            /// The caption falls back to "(row,column)" when content is null or empty; row 2,
            /// column 5 shows "(2,5)".
            /// </summary>
            public TestButton(int row, int column, Action action=null,string content=null)
            {
                _action = action;
                if (!string.IsNullOrEmpty(content))
                {
                    Content = content;
                }
                else
                {
                    Content=string.Format("({0},{1})",row, column);
                }
            }

            protected override void OnClick()
            {
                base.OnClick();
                // The optional action runs after the base click handling, which raises the Click
                // event.
                if (_action != null)
                {
                    _action();
                }
            }
        }
    }
}
