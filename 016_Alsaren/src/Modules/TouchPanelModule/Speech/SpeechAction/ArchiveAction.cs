/*
 * Turns spoken archive commands into commands on the archive window's view model.
 * CreateArchiveActions builds one action per supported phrase and stores the phrase as the
 * action's Id. ExcuteAction casts TopViewModel to ArchiveWindowHost, expands the button group that
 * holds the command, then executes that command with a null parameter.
 */
using System.Collections.Generic;
using Alsaren.Modules.ArchiveModule.View.Archive;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class ArchiveAction : Speech.SpeechAction.SpeechAction
    {
        public ArchiveAction(string id)
            : base(id)
        {
        }

        /// <summary>
        /// Each Id here must match a case label in ExcuteAction character for character, or
        /// executing it does nothing. All sixteen phrases listed have a matching case, and adding a
        /// phrase needs both an entry here and a case below.
        /// </summary>
        public static List<SpeechAction> CreateArchiveActions()
        {
            var actions = new List<SpeechAction>();
            actions.Add(new ArchiveAction("Show Report"));
            actions.Add(new ArchiveAction("New Exam"));
            actions.Add(new ArchiveAction("View Exam"));
            actions.Add(new ArchiveAction("Edit Patient Exam"));
            actions.Add(new ArchiveAction("Bluetooth"));
            actions.Add(new ArchiveAction("Email"));
            actions.Add(new ArchiveAction("Select All"));
            actions.Add(new ArchiveAction("Import"));
            actions.Add(new ArchiveAction("Delete Exam"));
            actions.Add(new ArchiveAction("Delete Patient"));
            actions.Add(new ArchiveAction("To Usb"));
            actions.Add(new ArchiveAction("To Server"));
            actions.Add(new ArchiveAction("To Dvd"));
            actions.Add(new ArchiveAction("Exit"));
            actions.Add(new ArchiveAction("Select Current"));
            actions.Add(new ArchiveAction("Easy Compare"));
            return actions;
        }

        public override void ExcuteAction()
        {
            // This is a direct cast, so a top view model of another type throws
            // InvalidCastException. The null check only covers the case where no top view model is
            // present.
            var archive = (ArchiveWindowHost)TopViewModel;
            if (null != archive)
            {
                // An Id that matches no case falls through silently: no group expands and no
                // command runs.
                switch (Id)
                {
                    case "Show Report":
                        // The report, new, view and edit exam, Bluetooth and Email commands all
                        // open group 1 before they execute.
                        archive.IsGroup1Expanded = true;
                        archive.ShowReport.Execute(null);
                        break;
                    case "New Exam":
                        archive.IsGroup1Expanded = true;
                        archive.NewExam.Execute(null);
                        break;
                    case "View Exam":
                        archive.IsGroup1Expanded = true;
                        archive.ViewExam.Execute(null);
                        break;
                    case "Edit Patient Exam":
                        archive.IsGroup1Expanded = true;
                        archive.EditPatientExam.Execute(null);
                        break;
                    case "Bluetooth":
                        archive.IsGroup1Expanded = true;
                        archive.BlueTooth.Execute(null);
                        break;
                    case "Email":
                        archive.IsGroup1Expanded = true;
                        archive.Email.Execute(null);
                        break;
                    case "Select All":
                        // The selection, import, delete, export, exit and compare commands open
                        // group 2 instead.
                        archive.IsGroup2Expanded = true;
                        archive.SelectAll.Execute(null);
                        break;
                    case "Import":
                        archive.IsGroup2Expanded = true;
                        archive.Import.Execute(null);
                        break;
                    case "Delete Exam":
                        archive.IsGroup2Expanded = true;
                        archive.DeleteExam.Execute(null);
                        break;
                    case "Delete Patient":
                        archive.IsGroup2Expanded = true;
                        archive.DeletePatient.Execute(null);
                        break;
                    case "To Usb":
                        archive.IsGroup2Expanded = true;
                        // The three export targets are commands on the nested
                        // ExportDataPanelViewModel, not on the host itself, so that panel model
                        // must be present on the host.
                        archive.ExportDataPanelViewModel.StoreToUsb.Execute(null);
                        break;
                    case "To Server":
                        archive.IsGroup2Expanded = true;
                        archive.ExportDataPanelViewModel.StoreToFileServer.Execute(null);
                        break;
                    case "To Dvd":
                        archive.IsGroup2Expanded = true;
                        archive.ExportDataPanelViewModel.StoreToDvd.Execute(null);
                        break;
                    case "Exit":
                        archive.IsGroup2Expanded = true;
                        // The spoken "Exit" runs the host's Cancel command.
                        archive.Cancel.Execute(null);
                        break;
                    case "Select Current":
                        archive.IsGroup2Expanded = true;
                        archive.SelectCurrent.Execute(null);
                        break;
                    // "Easy Compare" is the last phrase. Like the rest of group 2, it expands that
                    // group before executing.
                    case "Easy Compare":
                        archive.IsGroup2Expanded = true;
                        archive.EasyCompare.Execute(null);
                        break;
                }
            }
        }
    }
}
