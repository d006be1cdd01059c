/*
 * Holds a patient's gynecological history as bindable nullable values, raising a property-change
 * notification so bound views refresh. The AB, Ectopic, Gravida and Para setters notify even when
 * the value is unchanged, while LMP notifies only on a real change and is virtual so a derived
 * class can attach extra logic to it. HasValue reports whether every history field has been
 * filled.
 */
using System;
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.ExamInfoModule
{
    public class PatientGYNInfo : NotificationObject
    {
        private int? _ab;
        private string _ectopic;
        private int? _gravida;
        private DateTime? _lmp;
        private int? _para;

        public int? AB
        {
            get
            {
                return _ab;
            }

            set
            {
                _ab = value;
                RaisePropertyChanged("AB");
            }
        }

        public string Ectopic
        {
            get
            {
                return _ectopic;
            }

            set
            {
                _ectopic = value;
                RaisePropertyChanged("Ectopic");
            }
        }

        public int? Gravida
        {
            get
            {
                return _gravida;
            }

            set
            {
                _gravida = value;
                RaisePropertyChanged("Gravida");
            }
        }

        public virtual bool HasValue
        {
            get
            {
                // Ectopic counts as filled once it is non-null, so an empty string still satisfies
                // this check.
                return LMP.HasValue && Gravida.HasValue && Para.HasValue && AB.HasValue && Ectopic != null;
            }
        }

        public virtual DateTime? LMP
        {
            get
            {
                return _lmp;
            }

            set
            {
                // Comparing first means re-setting the same date raises no notification.
                if (_lmp != value)
                {
                    _lmp = value;
                    RaisePropertyChanged("LMP");
                }
            }
        }

        /// <summary>
        /// ExamDate raises no notification and can only be assigned from within this assembly.
        /// </summary>
        public DateTime ExamDate { get; internal set; }

        public int? Para
        {
            get
            {
                return _para;
            }

            set
            {
                _para = value;
                RaisePropertyChanged("Para");
            }
        }
    }
}
