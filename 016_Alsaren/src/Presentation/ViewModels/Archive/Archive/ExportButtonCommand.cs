/*
 * A ButtonCommand with three extra bindable values: media status text, a flag for showing the
 * preference status bar, and an index label. Each one raises a property change only when its value
 * actually differs. Both constructors pass their arguments straight to the matching ButtonCommand
 * overload. ToString returns Name, so showing the command as text displays its name instead of the
 * type name.
 */
using System;

using Alsaren.Infrastructure.Commands;

namespace Alsaren.Presentation.ViewModels.Archive.Archive
{
    public class ExportButtonCommand : ButtonCommand
    {
        private string _mediaStatus;
        private bool _showPreference;
        private string _indexFlag;

        /// <summary>
        /// media status information
        /// </summary>
        public string MediaStatus
        {
            get { return _mediaStatus; }
            set
            {
                // Strings are compared by value, so assigning the same text again stays silent.
                if (_mediaStatus != value)
                {
                    _mediaStatus = value;
                    RaisePropertyChanged(() => MediaStatus);
                }
            }
        }

        /// <summary>
        /// show preference status bar
        /// </summary>
        public bool ShowPreference
        {
            get { return _showPreference; }
            set
            {
                if (_showPreference != value)
                {
                    _showPreference = value;
                    RaisePropertyChanged(() => ShowPreference);
                }
            }
        }

        /// <summary>
        /// Index Flag is the label indexed by ExportButtonCommand Collection
        /// </summary>
        public string IndexFlag
        {
            get
            {
                return _indexFlag;
            }
            set
            {
                if (_indexFlag != value)
                {
                    _indexFlag = value;

                    //Index Flag Changed
                    RaisePropertyChanged(() => IndexFlag);
                }
            }
        }

        /// <summary>
        /// The can-execute delegate and description default to null, and what null means is decided
        /// by ButtonCommand.
        /// </summary>
        public ExportButtonCommand(
            string id,
            Action<object> executeMethod,
            Func<object, bool> canExecuteMethod = null,
            string description = null)
            : base(id, executeMethod, canExecuteMethod, description)
        {
        }

        /// <summary>
        /// This overload supplies no execute delegate.
        /// </summary>
        public ExportButtonCommand(
            string id,
            string description = null)
            : base(id, description)
        {
        }

        /// <summary>
        /// overwrite the object ToString
        /// </summary>
        /// <returns>Return command description</returns>
        public override string ToString()
        {
            return Name;
        }
    }
}
