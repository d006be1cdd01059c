/*
 * Turns spoken names into the touch panel's universal commands, such as starting a new patient,
 * archiving, opening settings or the report. Each action runs its command with a null parameter.
 */
using System;
using System.Collections.Generic;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class UniversalAction:SpeechAction
    {
        public UniversalAction(string id, Action func) : base(id, func)
        {
        }
        /// <summary>
        /// The delegates read touchPanel.Modes.UniversalCommands only when they run, so they use
        /// whatever commands are in place at that time.
        /// </summary>
        public static List<SpeechAction> CreateUniversalActions(TouchPanelViewModels touchPanel)
        {
            List<SpeechAction> actions = new List<SpeechAction>
		    {
			    new UniversalAction("New Patient", () => touchPanel.Modes.UniversalCommands.NewPatient.Execute(null)),
                new UniversalAction("Archive", () => touchPanel.Modes.UniversalCommands.Archieve.Execute(null)),
                new UniversalAction("Body Pattern", () => touchPanel.Modes.UniversalCommands.BodyPattern.Execute(null)),
                new UniversalAction("Comments", () =>touchPanel.Modes.UniversalCommands.Comments.Execute(null)),
                new UniversalAction("End Exam", () => touchPanel.Modes.UniversalCommands.EndExam.Execute(null)),
                new UniversalAction("System Setting", () => touchPanel.Modes.UniversalCommands.SysSetting.Execute(null)),
                new UniversalAction("Probe and Application", () => touchPanel.Modes.UniversalCommands.ProbAndApp.Execute(null)),
                new UniversalAction("Report", () => touchPanel.Modes.UniversalCommands.Report.Execute(null)),
		    };
            return actions;
        }
    
    }
}
