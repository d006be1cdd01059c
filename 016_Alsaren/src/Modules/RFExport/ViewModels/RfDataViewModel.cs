/*
 * Wraps one RfFolder as a list row: Name, SizeInBytes and Date are read from the folder on each
 * get. The only state of its own is the Selected flag. The owning export view model listens to
 * changes of that flag to refresh its selection-dependent commands.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using Alsaren.Devices;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.Base.Modes;
using Alsaren.Services.SystemServices;
using Alsaren.Models.Base.Parameters;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Infrastructure.FileFolder;

namespace Alsaren.Modules.RFExport.ViewModels
{
    public class RfDataViewModel : ViewModel
    {
        /// <summary>
        /// Held for the row's lifetime; the export view model reads it back through RfFolder to
        /// hand the selected folders to delete and export.
        /// </summary>
        private readonly RfFolder _rfFolder;
        private bool _selected;
        public string Name
        {
            get { return _rfFolder.Name; }
        }

        public long SizeInBytes
        {
            get { return _rfFolder.SizeInBytes; }
        }

        public DateTime Date
        {
            get { return _rfFolder.Date; }
        }

        public RfFolder RfFolder
        {
            get { return _rfFolder; }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Because of the equality check, setting the same value raises no notification, so
                // selecting rows that are already selected fires nothing.
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                }
            }
        }
       
        public RfDataViewModel(RfFolder rfFolfer)
        {
            // Selected is set through the property, but the field already defaults to false, so no
            // change event is raised here.
            _rfFolder = rfFolfer;
            Selected = false;
        }
    }
}
