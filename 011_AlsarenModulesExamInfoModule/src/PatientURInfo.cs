/*
 * Holds two nullable urology values as bindable properties; each setter stores the value and
 * raises a change notification for that property by name, even when the value is unchanged.
 */
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.ExamInfoModule
{
    public class PatientURInfo : NotificationObject
    {
        private double? _ppsaCoefficient;
        private double? _psa;

        public double? PPSACoefficient
        {
            get
            {
                return _ppsaCoefficient;
            }

            set
            {
                _ppsaCoefficient = value;
                RaisePropertyChanged("PPSACoefficient");
            }
        }

        public double? PSA
        {
            get
            {
                return _psa;
            }

            set
            {
                _psa = value;
                RaisePropertyChanged("PSA");
            }
        }        
    }
}
