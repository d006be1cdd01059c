/*
 * Base class for sources of extra patient info. The constructor binds InputHandler to
 * OnInputHandle, which stamps ScannedTime and lets the subclass veto the input through NeedSkip
 * before passing it to HandleId. A subclass fills ExtraPatienInfo and raises PatientChanged
 * through OnPatientChanged. GetParameter later maps a public key to the subclass's internal key
 * and reads the stored item.
 */
using System;
using Alsaren.Infrastructure;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam
{
    public abstract class ExtraRunningExamImplBase : IExtraRunningExam
    {
        protected ExtraRunningExamImplBase()
        {
            InputHandler = OnInputHandle;
        }

        protected ExtraPatientInfo ExtraPatienInfo;

        #region IExtraRunningExam Members

        public event EventHandler PatientChanged;

        public Action<object> InputHandler
        {
            get; 
            private set;
        }

        public DateTime ScannedTime { get; private set; }

        #endregion

        protected void OnPatientChanged(EventArgs e)
        {
            EventHandler handler = PatientChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnInputHandle(object id)
        {
            ScannedTime = DateTime.Now;
            // ScannedTime is updated even when the input is then skipped.
            if (!NeedSkip(id)) HandleId(id);
        }

        protected abstract bool NeedSkip(object id);
        protected abstract void HandleId(object id);
        protected abstract string GetInternalKey(ExtraPatientInfoKeyEnum key);

        public virtual PatientParameterBase GetParameter(ExtraPatientInfoKeyEnum key)
        {
            if (ExtraPatienInfo == null)
                return null; 
            try
            {
                var internalKey = GetInternalKey(key);

                // An empty internal key means the key has no mapping, so null is returned. Any
                // exception while reading is logged and also yields null.
                return string.IsNullOrEmpty(internalKey) ? null: ExtraPatienInfo.GetItem(internalKey); 
            }
            catch (Exception ex)
            {
                Logger.WriteLineError("Exception happen when get extra patient information,detail {0} ",ex);
                return null;
            }
          
        }


        
    }
}
