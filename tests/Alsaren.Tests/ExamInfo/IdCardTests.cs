using System;
using Alsaren.Devices.CustomEventArgs;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam.ReadId;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ExamInfo
{
    /// <summary>
    /// An ID card read by the card reader: the device manager reports it and the new patient takes
    /// the card's id, name, birthday and sex, unless a dialog (here the wizard) is open.
    /// </summary>
    [Collection("Foundation statics")]
    public class IdCardTests
    {
        [Fact]
        public void ACardReadFillsThePatientAndOneReadWhileADialogIsOpenIsIgnored()
        {
            using (var settings = new ModelSettings())
            {
                EventHandler<CardInfoEventArgs> cardRead = null;
                var devices = new InterfaceDouble<IDeviceManager>()
                    .Answer("add_CardInfoChanged", args => { cardRead += (EventHandler<CardInfoEventArgs>)args[0]; return null; });
                var dialogOpen = false;
                string status = null;
                settings.Services.RegisterService(typeof(IDeviceManager), devices.Object);
                // (The UI and message box services carry WPF types; the wizard is the dialog here.)
                settings.Services.RegisterService(typeof(IWizardManager), new InterfaceDouble<IWizardManager>().Answer("IsOpen", args => dialogOpen).Object);
                settings.Services.RegisterService(typeof(IStatusInfoDisplay), new InterfaceDouble<IStatusInfoDisplay>()
                    .Answer("set_StatusText", args => { status = (string)args[0]; return null; }).Object);
                var reader = new ReadIdExtraRunningExamImp();
                reader.PostInitialize();
                var changes = 0;
                reader.PatientChanged += (s, e) => changes++;

                cardRead(devices.Object, new CardInfoEventArgs(new CardInfo { Id = "110101", Name = "Li Lei", Birthday = new DateTime(1990, 5, 6), Gender = IDGenderType.Female }));

                Assert.Equal(1, changes);
                Assert.Equal("110101", ((PatientParameterString)reader.GetParameter(ExtraPatientInfoKeyEnum.PatientId)).Value);
                Assert.Equal("Li Lei", ((PatientParameterString)reader.GetParameter(ExtraPatientInfoKeyEnum.PatientName)).Value);
                Assert.Equal(new DateTime(1990, 5, 6), ((PatientParameterDatetime)reader.GetParameter(ExtraPatientInfoKeyEnum.BirthDay)).Value);
                Assert.Equal(GenderType.Female, ((PatientParameterGender)reader.GetParameter(ExtraPatientInfoKeyEnum.Gender)).Value);

                dialogOpen = true;
                cardRead(devices.Object, new CardInfoEventArgs(new CardInfo { Id = "220202", Name = "Han Meimei", Gender = IDGenderType.Male }));

                Assert.Equal(1, changes);
                Assert.Equal("110101", ((PatientParameterString)reader.GetParameter(ExtraPatientInfoKeyEnum.PatientId)).Value);
                Assert.Equal("Ignore", status);
            }
        }
    }
}
