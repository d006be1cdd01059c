/*
 * Modal view model for one clip image. It loads the clip's snapshot bitmap and enables deletion
 * only for open exams or demo patients. When ImageMaintainMode is on, it also offers a list of
 * demo patients to copy the image to. The choice list is built once in the constructor, and each
 * entry's value is its index into the demo patient list. The selection handler parses that index
 * back. OnActive and OnDeActive subscribe to and unsubscribe from the mode flag as a pair.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ArchiveModule;
using Alsaren.Modules.ClipboardModule.Utilities;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.SystemServices;

namespace Alsaren.Modules.ClipboardModule.View
{
    public class ImageMaintainWindowViewModel : ModalUiViewModel
    {
        #region Fields
        private readonly IReadableList<PatientInfo> _demoPatients;
        private ExamInfoModule.ClipImage _image;
        private readonly DeleteClipImageCommand _deleteClipImageCommand;
        #endregion
        #region Public properties
        public ExamInfoModule.ClipImage Image
        {
            get
            {
                return _image;
            }
            set
            {
                if (_image != value)
                {
                    _image = value;
                    if (_image != null)
                    {
                        // The bitmap is rebuilt from the snapshot file each time a different image
                        // is assigned.
                        ClipImageBrush = ClipboardUtility.CreateBitmapImage(_image.GetSnapshotFilePath());

                        var examInfo = _image.Scan.Exam;
                        // Deleting is allowed while the exam is open; once it is closed, only for
                        // demo patients.
                        DeleteImage.IsEnabled = !examInfo.IsClosed || examInfo.Patient.IsDemoPatient;
                    }
                    else
                    {
                        ClipImageBrush = null;
                        // With no image, nothing is shown and deletion is disabled.
                        DeleteImage.IsEnabled = false;
                    }
                    RaisePropertyChanged(() => Image);
                    RaisePropertyChanged(() => ClipImageBrush);
                }
            }
        }
        public BitmapSource ClipImageBrush { get; private set; }

        public ChoicesViewModel<SelectionItem> DemoPatients { get; private set; }

        /// <summary>
        /// 删除影像命令
        /// </summary>
        public ButtonCommand DeleteImage { get; private set; }
        #endregion
        public ImageMaintainWindowViewModel()
        {
            _deleteClipImageCommand = new DeleteClipImageCommand();
            _demoPatients = ServiceManager.Instance.GetService<IPatientManager>().GetDemoPatients();
            var demoPatientItems = new SelectionItem[_demoPatients.Count];
            for (int i = 0; i < _demoPatients.Count; i++)
            {
                var id = _demoPatients[i].PatientId;
                // The label is the patient id, followed by the full name in parentheses when a
                // name is present. Example: id X with name Y gives "X(Y)"; a blank name leaves
                // just "X".
                if (!String.IsNullOrWhiteSpace(_demoPatients[i].FullName))
                {
                    id = String.Format("{0}({1})", id, _demoPatients[i].FullName);
                }

                // The value is the list position i; DemoPatientsOnSelectItemChanged parses it back
                // to find the patient.
                demoPatientItems[i] = new SelectionItem(id, i);

            }

            DemoPatients = new ChoicesViewModel<SelectionItem>("CopyTo", -1, demoPatientItems);
            DemoPatients.SelectItemChanged += DemoPatientsOnSelectItemChanged;

            DeleteImage = new ButtonCommand("Delete", OnDeleteImageExecute) {Icon = IconEnum.FrenchRuler};
        }
        #region Methods
        public override void OnActive()
        {
            base.OnActive();

            var imageMaintainMode = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<BoolParameter>("ImageMaintainMode");
            imageMaintainMode.ValueChanged += ParameterOnValueChanged;
            // Calls the handler once right away so the demo list's visibility matches the flag
            // when the window opens.
            ParameterOnValueChanged(imageMaintainMode, EventArgs.Empty);
        }
        public override void OnDeActive()
        {
            base.OnDeActive();

            var imageMaintainMode = ServiceManager.Instance.GetService<ISystemSettingManager>().Parameters.GetItem<BoolParameter>("ImageMaintainMode");
            // Must mirror the subscription in OnActive, or the parameter keeps calling into an
            // inactive window.
            imageMaintainMode.ValueChanged -= ParameterOnValueChanged;
        }
        private void ParameterOnValueChanged(object sender, EventArgs e)
        {
            var param = (BoolParameter) sender;

            DemoPatients.IsVisible = param.Value;
        }
        private void DemoPatientsOnSelectItemChanged(object sender, EventArgs e)
        {
            // Copies only when there is a selection, at least one demo patient and an image.
            if (DemoPatients.SelectedValue != null && _demoPatients.Count > 0 && Image != null)
            {
                var index = int.Parse(DemoPatients.SelectedValue.Value);
                // The index is range-checked because the list is indexed by the parsed value.
                if (index >= 0 && index < _demoPatients.Count)
                {
                    var patientManager = ServiceManager.Instance.GetService<IPatientManager>();
                    patientManager.CopyActiveReplayVisualImage(Image, _demoPatients[index]);

                    // Closes the window after a successful copy request.
                    Cancel.Execute(null);
                }
            }
        }
        private void OnDeleteImageExecute(object args)
        {
            if (Image != null)
            {
                // Runs the shared delete command with the current image; nothing happens when no
                // image is set.
                _deleteClipImageCommand.Execute(Image);
            }
        }
        #endregion
    }
}
