/*
 * Holds the display's running exam in memory: the current patient and exam, with
 * CurrentExamChanged raised only when a different exam object is assigned. The other IRunningExam
 * queries get fixed answers: no exam is ever reported available, and patient property updates
 * always report success.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.ExamInfoModule;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    internal class LorvizoRunningExam : IRunningExam, INotifyPropertyChanged
    {
        private ExamInfo _currentExam;
        private readonly Func<bool> _updatePatientPropertiesHandler;

        public LorvizoRunningExam()
        {
            _updatePatientPropertiesHandler = UpdatePatientProperties;
        }

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        #endregion

        /// <summary>
        /// Returns false whatever checkImageCount is.
        /// </summary>
        public bool EnsureCurrentExamAvailable(bool checkImageCount = false)
        {
            return false;
        }

        /// <summary>
        /// Each call returns a new random GUID in its default hyphenated form, groups of 8-4-4-4-12
        /// hex digits.
        /// </summary>
        public string GenerateUid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Always true here, since the constructor binds the handler to UpdatePatientProperties.
        /// </summary>
        public bool UpdatePatientIndexProperties()
        {
            return _updatePatientPropertiesHandler != null ? _updatePatientPropertiesHandler() : false;
        }

        private bool UpdatePatientProperties()
        {
            return true;
        }

        public PatientInfo CurrentPatient { get; set; }

        public ExamInfo CurrentExam
        {
            get
            {
                return _currentExam;
            }
            set
            {
                // Compares by reference, so assigning a different but equal ExamInfo still raises
                // CurrentExamChanged, while assigning the same object raises nothing.
                if (!ReferenceEquals(_currentExam, value))
                {
                    _currentExam = value;
                    OnCurrentExamChanged();
                }
            }
        }

        public ClipImage Snapshot { get; private set; }
        public ReferenceAreaEnum SnapshotArea { get; private set; }
        public event EventHandler CurrentPatientChanged;

        protected virtual void OnCurrentPatientChanged()
        {
            var handler = CurrentPatientChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler CurrentExamChanged;

        private void OnCurrentExamChanged()
        {
            var handler = CurrentExamChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
