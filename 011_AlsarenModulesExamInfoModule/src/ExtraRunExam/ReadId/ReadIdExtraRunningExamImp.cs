/*
 * Turns ID-card reads from the device manager into patient info. PostInitialize subscribes to the
 * device's CardInfoChanged event, and its handler feeds each card into InputHandler. The inherited
 * OnInputHandle then calls NeedSkip and, when the input is not skipped, HandleId. HandleId builds
 * a fresh ExtraPatientInfo from the card and raises PatientChanged only if that succeeded.
 * PostInitialize must run before device card reads can reach this object.
 */
using System;
using Alsaren.Devices;
using Alsaren.Devices.CustomEventArgs;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;

namespace Alsaren.Modules.ExamInfoModule.ExtraRunExam.ReadId
{
    public class ReadIdExtraRunningExamImp : ReadIdExtraRunningExamImplBase, IPostInitialize
    {
        protected override bool NeedSkip(object id)
        {
            var uiService = ServiceManager.Instance.GetService<IUiService>();
            var messageServ = ServiceManager.Instance.GetService<IMessageBoxService>();
            var wizManager = ServiceManager.Instance.GetService<IWizardManager>();

            // Input is accepted only when a user is logged on, no modal message box action is
            // running, no wizard is open, and the id formats to non-empty text. A service that
            // cannot be found does not block the input.
            if ((uiService == null || uiService.IsLogon) &&
                (messageServ == null || !messageServ.IsInModalAction) &&
                (wizManager == null || !wizManager.IsOpen) &&
                !String.IsNullOrEmpty(String.Format("{0}", id)))
            {
                // Do nothing.
            }
            else
            {
                // On rejection the status text is set to the translated "Ignore" and true is
                // returned, so HandleId is not called.
                ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText = "Ignore".Translate();
                return true;
            }

            return false;
        }

        protected override void HandleId(object id)
        {
            // For input that is not a CardInfo, "as" gives null, so TryParse returns false and no
            // event is raised.
            if (TryParse(id as CardInfo))
                OnPatientChanged(EventArgs.Empty);
        }

        private bool TryParse(CardInfo cardInfo)
        {
            try
            {
                if (cardInfo != null)
                {
                    // A male card gender maps to 1 (GenderType.Male). Every other value maps to 2
                    // (Female), never NotSelected.
                    var gender = (GenderType) (cardInfo.Gender == IDGenderType.Male ? 1: 2);
                    var patientInfo = new ExtraPatientInfo();
                    patientInfo.RegisterParameter(PatientIdKey, new PatientParameterString(cardInfo.Id));
                    patientInfo.RegisterParameter(PatientNameKey, new PatientParameterString(cardInfo.Name));
                    patientInfo.RegisterParameter(BirthOfDateKey, new PatientParameterDatetime(cardInfo.Birthday));
                    patientInfo.RegisterParameter(GenderTypeKey, new PatientParameterGender(gender));
                    // The stored info is replaced only after all four parameters are registered,
                    // so an exception midway keeps the previous patient.
                    ExtraPatienInfo = patientInfo;

                    Logger.ForceWriteLine("Receive ID: {0} Name: {1}", cardInfo.Id, cardInfo.Name);

                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError("ReadIdExtraRunningExamImp TryParse ex:{0}", e);
            }
            return false;
        }

        #region IPostInitialize
        public void PostInitialize()
        {
            var deviceManager = ServiceManager.Instance.GetService<IDeviceManager>();
            deviceManager.CardInfoChanged += OnDeviceCardInfoChanged;
        }

        private void OnDeviceCardInfoChanged(object sender, CardInfoEventArgs e)
        {
            // Card events go through InputHandler so they get the same timestamp and skip checks
            // as any other input.
            InputHandler(e.CardInfo);
        }

        #endregion
    }
}
