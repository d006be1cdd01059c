/*
 * Holds the position index and layout margin of one AI label in replay, with change notification
 * on the margin.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.ViewModels.Replay
{
    public class AILabelViewModel : ViewModel
    {
        public int Index { get; set; }

        private System.Windows.Thickness _margin = new System.Windows.Thickness(0, 0, 0, 0);
        public System.Windows.Thickness Margin
        {
            get
            {
                return _margin;
            }
            set
            {
                // Thickness compares by value, so assigning an equal margin raises no property
                // change.
                if(_margin != value)
                {
                    _margin = value;
                    OnPropertyChanged(() => Margin);
                }
                
            }
        }
    }
}
