/*
 * Base for voice-command actions. It holds the spoken Id, the Operation and ValueSet that a
 * command writes, and either a parameterless Action or a string Func, depending on which
 * constructor was used.
 */
using System;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;

namespace Alsaren.Modules.TouchPanelModule.Speech.SpeechAction
{
    public class SpeechAction
    {
        public SpeechAction(string id)
        {
            Id = id;
        }

        public SpeechAction(string id, Action<string> func)
        {
            Id = id;
            Func = func;
        }

        public SpeechAction(string id, Action action)
        {
            Id = id;
            Action = action;
        }

        public string Id { get; private set; }
        public string Operation { get; set; }
        public string ValueSet { get; set; }
        public Action Action;
        public Action<string> Func;

        public ModalUiViewModel TopViewModel { get; set; }

        /// <summary>
        /// Logs Id, Operation and ValueSet run together, then invokes Action. The subclasses shown
        /// here that are built with only an id or a Func override this.
        /// </summary>
        public virtual void ExcuteAction()
        {
            Logger.WriteLineInfo(string.Format("Excuted:" + Id + Operation + ValueSet));
            Action.Invoke();
        }
    }
}
