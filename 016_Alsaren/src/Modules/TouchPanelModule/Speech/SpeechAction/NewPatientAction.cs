/*
 * Voice commands for the new-patient form: "Save And Exit" runs the form's SaveAndExit command and
 * "Exit" runs its Cancel command.
 */
using System.Collections.Generic;
using Alsaren.Infrastructure.Commands;
using Alsaren.Modules.ArchiveModule.View.Patient;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class NewPatientAction : SpeechAction
    {
        public NewPatientAction(string id)
            : base(id)
        {
        }

        public static List<SpeechAction> CreateNewPatientActions()
        {
            var list = new List<SpeechAction>
                {
                    new NewPatientAction("Save And Exit"),
                    new NewPatientAction("Exit"),
                };
            return list;
        }

        public override void ExcuteAction()
        {
            // The container sets TopViewModel when it finds the action under the top modal's name.
            // When that modal is not the new-patient form, the command does nothing.
            var vm=TopViewModel as NewPatientFormViewModel;
            if (vm!=null)
            {
                switch (Id)
                {
                    case "Save And Exit":vm.SaveAndExit.Execute(null);break;
                    case "Exit":vm.Cancel.Execute(null);break;
                    default:  break;
                }
            }
        }
    }
}
