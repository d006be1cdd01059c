/*
 * Labelled entry for one piece of patient data: a Name key, a typed Value, an optional Suffix and
 * a PatientInfoType tag. Name notifies only when it changes, but Value notifies on every
 * assignment, so listeners see each write even when the value is the same. GetValue exposes the
 * value as object for IPatientInfoViewModel consumers, boxing value types such as DateTime or
 * Int32?. The report view models in this document create these with object initializers.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.ViewModels;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Report.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.ReportTemplate.Sections;

namespace Alsaren.vCloud.Common.Client.Shared.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// 病人信息ViewModel 用于将病人信息格式化传递
    /// 实现IPatientInfoViewModel 和IShowDataContainer
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PatientInfoViewModel<T> : ViewModel, IPatientInfoViewModel, IShowDataContainer
    {
        #region Private Fields

        private T _value;
        private String _name;

        #endregion Private Fields

        #region Public Properties

        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    this.OnPropertyChanged(() => Name);
                }
            }
        }
        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                // There is no equality check here: T has no constraint, and assigning the same
                // value still raises the notification.
                _value = value;
                this.OnPropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// Suffix and PatientInfoType are plain auto-properties and raise no notification, so a
        /// Suffix change after binding is not announced.
        /// </summary>
        public String Suffix { get; set; }

        public PatientInfoType PatientInfoType { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="name"></param>
        public PatientInfoViewModel(String name)
        {
            // Set through the property, so construction raises a Name notification.
            Name = name;
        }

        #endregion Public Constructors

        #region Public Methods

        public Object GetValue()
        {
            return Value;
        }

        #endregion Public Methods
    }
}
