/*
 * One report image as a selectable item, holding a name, the raw bytes and an IsSelected flag.
 * ImageCommand toggles the flag on each execution. The tab view models create these through object
 * initializers and add them to their image collections, and they read IsSelected to mark which
 * images the report uses.
 */
using System;
using System.Windows.Input;
using Alsaren.vCloud.Common.Client.Shared.Common.Commands;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// 图片ViewModel
    /// </summary>
    public class ExamImageViewModel : ViewModel, IShowDataContainer
    {
        #region Private Fields

        private Boolean _isSelected;

        #endregion Private Fields

        #region Public Commands

        public ICommand ImageCommand { get; }

        #endregion Public Commands

        #region Public Properties

        public byte[] ImageBytes { get; set; }

        public String Name { get; set; }

        public Boolean IsSelected
        {
            get {
 return _isSelected;
}
            set
            {
                // The equality guard means an assignment of the current value, such as IsSelected
                // = false on a new item, raises no notification.
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                this.OnPropertyChanged(() => IsSelected);
            }
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// 构造
        /// </summary>
        public ExamImageViewModel()
        {
            ImageCommand = new ButtonCommand(OnImageCommandExecute, "", null);
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// 执行图片ButtonCommand
        /// </summary>
        /// <param name="o"></param>
        private void OnImageCommandExecute(object o)
        {
            // Each execution flips the flag, so two executions restore the original state.
            IsSelected = !IsSelected;
        }

        #endregion Private Methods
    }
}
