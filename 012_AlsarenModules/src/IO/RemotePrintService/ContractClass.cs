using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Printing;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Alsaren.Modules.IO.RemotePrintService
{
    [Serializable]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PrintServiceError", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
    public class PrintServiceError : object, IExtensibleDataObject, INotifyPropertyChanged
    {

        [System.NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;

        [OptionalField()]
        private string BackTraceField;

        [OptionalField()]
        private PrintErrorLevelEnum ErrorLevelField;

        [OptionalField()]
        private string ErrorMessageField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember()]
        public string BackTrace
        {
            get
            {
                return this.BackTraceField;
            }
            set
            {
                if ((object.ReferenceEquals(this.BackTraceField, value) != true))
                {
                    this.BackTraceField = value;
                    this.RaisePropertyChanged("BackTrace");
                }
            }
        }

        [DataMember()]
        public PrintErrorLevelEnum ErrorLevel
        {
            get
            {
                return this.ErrorLevelField;
            }
            set
            {
                if ((this.ErrorLevelField.Equals(value) != true))
                {
                    this.ErrorLevelField = value;
                    this.RaisePropertyChanged("ErrorLevel");
                }
            }
        }

        [DataMember()]
        public string ErrorMessage
        {
            get
            {
                return this.ErrorMessageField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ErrorMessageField, value) != true))
                {
                    this.ErrorMessageField = value;
                    this.RaisePropertyChanged("ErrorMessage");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    [Serializable]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "PrintConfig", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
    public class PrintConfig : object, IExtensibleDataObject, INotifyPropertyChanged
    {

        [System.NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;

        [OptionalField()]
        private bool IsDrawBackgroundField;

        [OptionalField()]
        private int NumberOfCopiesField;

        [OptionalField()]
        private PageOrientation PageOrientationField;

        [OptionalField()]
        private string PageSizeField;

        [OptionalField()]
        private string PaperTypeField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember()]
        public bool IsDrawBackground
        {
            get
            {
                return this.IsDrawBackgroundField;
            }
            set
            {
                if ((this.IsDrawBackgroundField.Equals(value) != true))
                {
                    this.IsDrawBackgroundField = value;
                    this.RaisePropertyChanged("IsDrawBackground");
                }
            }
        }

        [DataMember()]
        public int NumberOfCopies
        {
            get
            {
                return this.NumberOfCopiesField;
            }
            set
            {
                if ((this.NumberOfCopiesField.Equals(value) != true))
                {
                    this.NumberOfCopiesField = value;
                    this.RaisePropertyChanged("NumberOfCopies");
                }
            }
        }

        [DataMember()]
        public PageOrientation PageOrientation
        {
            get
            {
                return this.PageOrientationField;
            }
            set
            {
                if ((this.PageOrientationField.Equals(value) != true))
                {
                    this.PageOrientationField = value;
                    this.RaisePropertyChanged("PageOrientation");
                }
            }
        }

        [DataMember()]
        public string PageSize
        {
            get
            {
                return this.PageSizeField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PageSizeField, value) != true))
                {
                    this.PageSizeField = value;
                    this.RaisePropertyChanged("PageSize");
                }
            }
        }

        [DataMember()]
        public string PaperType
        {
            get
            {
                return this.PaperTypeField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PaperTypeField, value) != true))
                {
                    this.PaperTypeField = value;
                    this.RaisePropertyChanged("PaperType");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [Serializable]
    [DebuggerStepThrough]
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "TemplateInfo", Namespace = "http://schemas.datacontract.org/2004/07/PrintService")]
    public class TemplateInfo : object, IExtensibleDataObject, INotifyPropertyChanged
    {

        [System.NonSerializedAttribute()]
        private ExtensionDataObject extensionDataField;

        [OptionalField()]
        private string DateField;

        [OptionalField()]
        private string HospitalNameField;

        [OptionalField()]
        private string OperatorField;

        [OptionalField()]
        private string PatientNameField;

        [OptionalField()]
        private string ReferringPhysicianField;

        [Browsable(false)]
        public ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }

        [DataMember()]
        public string Date
        {
            get
            {
                return this.DateField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DateField, value) != true))
                {
                    this.DateField = value;
                    this.RaisePropertyChanged("Date");
                }
            }
        }

        [DataMember()]
        public string HospitalName
        {
            get
            {
                return this.HospitalNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.HospitalNameField, value) != true))
                {
                    this.HospitalNameField = value;
                    this.RaisePropertyChanged("HospitalName");
                }
            }
        }

        [DataMember()]
        public string Operator
        {
            get
            {
                return this.OperatorField;
            }
            set
            {
                if ((object.ReferenceEquals(this.OperatorField, value) != true))
                {
                    this.OperatorField = value;
                    this.RaisePropertyChanged("Operator");
                }
            }
        }

        [DataMember()]
        public string PatientName
        {
            get
            {
                return this.PatientNameField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PatientNameField, value) != true))
                {
                    this.PatientNameField = value;
                    this.RaisePropertyChanged("PatientName");
                }
            }
        }

        [DataMember()]
        public string ReferringPhysician
        {
            get
            {
                return this.ReferringPhysicianField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ReferringPhysicianField, value) != true))
                {
                    this.ReferringPhysicianField = value;
                    this.RaisePropertyChanged("ReferringPhysician");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
