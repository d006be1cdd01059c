using System;
using Alsaren.Devices.CustomEventArgs;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam;
using Alsaren.Modules.ExamInfoModule.ExtraRunExam.ReadId;
using Alsaren.Presentation.Shell.Startup;
using Alsaren.Services.MessageService;
using Alsaren.Services.StorageVolumeService;
using Alsaren.Tests.Foundation;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ExamInfo
{
    /// <summary>
    /// An ID card read by the card reader: the device manager reports it and the new patient takes
    /// the card's id, name, birthday and sex, unless a dialog (here the wizard) is open. The start's
    /// card reader service and status line with the shipped settings.
    /// IDeviceManager is doubled: its implementation needs WPF's printing (System.Printing's PageOrientation).
    /// IWizardManager is doubled: its implementation needs WPF's PresentationFramework (Window).
    /// </summary>
    [Collection("Foundation statics")]
    public class IdCardTests
    {
        [Fact]
        public void ACardReadFillsThePatientAndOneReadWhileADialogIsOpenIsIgnored()
        {
            using (var shipped = new ShippedStart())
            {
                EventHandler<CardInfoEventArgs> cardRead = null;
                var devices = new InterfaceDouble<IDeviceManager>()
                    .Answer("add_CardInfoChanged", args => { cardRead += (EventHandler<CardInfoEventArgs>)args[0]; return null; });
                var dialogOpen = false;
                shipped.Start(new ServiceRegistration(() => devices.Object, typeof(IDeviceManager)),
                    new ServiceRegistration(() => new InterfaceDouble<IWizardManager>().Answer("IsOpen", args => dialogOpen).Object, typeof(IWizardManager)));
                var reader = (ReadIdExtraRunningExamImp)ServiceManager.Instance.GetService<IReadIdExtraRunningExam>();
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
                Assert.Equal("Ignore", ServiceManager.Instance.GetService<IStatusInfoDisplay>().StatusText);
            }
        }
    }
}
