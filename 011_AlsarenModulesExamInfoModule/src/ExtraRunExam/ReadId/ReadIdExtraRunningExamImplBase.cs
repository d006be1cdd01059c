/*
 * Shared core for ID-card patient sources, plus the event arguments used to request a work order.
 * InputHandler is bound to OnInputHandle, which stamps ScannedTime and lets the subclass veto the
 * input before handling it. Card fields are stored in ExtraPatienInfo under four string keys, and
 * GetInternalKey maps the public key enum onto them for GetParameter. GetOrCreateWorkOrder hands
 * the lookup to whatever handler subscribes to GetOrCreateWorkOrderRequested and reads the id back
 * from the event arguments.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Utilities;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam.ReadId
{
    /// <summary>
    /// Carries a patient to work-order handlers. WorkOrderId is publicly settable so a handler can
    /// write its answer back for the raiser.
    /// </summary>
    public class PatientInfoEventArgs : EventArgs
    {
        public PatientInfo PatientInfo { get; private set; }
        public String WorkOrderId { get; set; }

        public PatientInfoEventArgs(PatientInfo patientInfo)
        {
            PatientInfo = patientInfo;
        }
    }

    public abstract class ReadIdExtraRunningExamImplBase : IReadIdExtraRunningExam
    {
        #region Const Parameter

        /// <summary>
        /// The subclass registers card fields under these keys, and GetInternalKey returns these
        /// same strings.
        /// </summary>
        public const string PatientIdKey = "PatientId";
        public const string PatientNameKey = "PatientName";
        public const string BirthOfDateKey = "BirthOfDate";
        public const string GenderTypeKey = "GenderType";
        #endregion

        protected ReadIdExtraRunningExamImplBase()
        {
            InputHandler = OnInputHandle;
        }

        protected ExtraPatientInfo ExtraPatienInfo;



        #region IExtraRunningExam Members

        public event EventHandler PatientChanged;

        public event EventHandler<PatientInfoEventArgs> GetOrCreateWorkOrderRequested;


        public Action<object> InputHandler
        {
            get;
            private set;
        }

        public DateTime ScannedTime { get; private set; }

        #endregion

        protected void OnPatientChanged(EventArgs e)
        {
            var handler = PatientChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnInputHandle(object id)
        {
            ScannedTime = DateTime.Now;
            if (!NeedSkip(id)) HandleId(id);
        }

        protected abstract bool NeedSkip(object id);
        protected abstract void HandleId(object id);
     
        /// <summary>
        /// ExamId, PerformingPhysician and ReadedCode have no card field and map to an empty
        /// string, which GetParameter turns into null.
        /// </summary>
        protected virtual string GetInternalKey(ExtraPatientInfoKeyEnum key)
        {
            switch (key)
            {
                case ExtraPatientInfoKeyEnum.BirthDay:
                    return BirthOfDateKey;
                    
                case ExtraPatientInfoKeyEnum.PatientName:
                    return PatientNameKey;
                case ExtraPatientInfoKeyEnum.Gender:
                    return GenderTypeKey;
                case ExtraPatientInfoKeyEnum.PatientId:
                    return PatientIdKey;
                default:
                    return String.Empty;
            }
        }

        public virtual PatientParameterBase GetParameter(ExtraPatientInfoKeyEnum key)
        {
            if (ExtraPatienInfo == null)
                return null;
            try
            {
                var internalKey = GetInternalKey(key);

                // Null is returned when no card has been read, when the key has no mapping, or
                // when reading throws (the exception is logged).
                return string.IsNullOrEmpty(internalKey) ? null : ExtraPatienInfo.GetItem(internalKey);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception happen when get extra patient information,detail {0} ", ex);
                return null;
            }

        }

        /// <summary>
        /// With no subscriber, workOrderId stays null. With several subscribers, each receives the
        /// same args object, so the last one to set WorkOrderId decides the result.
        /// </summary>
        public void GetOrCreateWorkOrder(PatientInfo patientInfo, out string workOrderId)
        {
            workOrderId = null;

            if (GetOrCreateWorkOrderRequested != null)
            {
                var args = new PatientInfoEventArgs(patientInfo);
                GetOrCreateWorkOrderRequested(this, args);

                workOrderId = args.WorkOrderId;
            }
        }
    }
}
