using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Community.ViewModels
{
    /// <summary>
    /// A drawing board's strokes as the board writes them (JSON of type StrokeCollection). No
    /// protocol message carries them to the other side of a talk: they stay with this board.
    /// </summary>
    public class InteractiveBoardViewModel : ViewModel
    {
        private string _jsonData;

        public string JsonData
        {
            get { return _jsonData; }
            set
            {
                _jsonData = value;
                OnPropertyChanged("JsonData");
            }
        }
    }
}
