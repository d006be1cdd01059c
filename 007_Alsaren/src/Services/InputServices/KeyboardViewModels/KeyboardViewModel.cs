using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;
using Alsaren.Modules.MeasureModule;
using Alsaren.Modules.PrintModule;

namespace Alsaren.Services.InputServices.KeyboardViewModels
{
    /// <summary>
    /// Written from its callers: the program's key map, whether a keyboard is found or not (the
    /// speech commands and the pages press keys too): the operation keys (the ids up to the second
    /// foot switch), the rotaries among them, and the up/down keys (Updown1..Updown6). A key runs
    /// what the program has for it: Freeze freezes or unfreezes the live image, Measure starts
    /// measuring (as the touch panel's button does), and Print, the store keys and the foot
    /// switches run the key action their system setting holds (IPrintService.GetPressKeyAction);
    /// the mode keys and knobs, Depth and Zoom act on the live visual (ModeKeys).
    /// </summary>
    public class KeyboardViewModel
    {
        private readonly NamedList<ManagedParamIds, HardKeyCommand> _operationKeys = new NamedList<ManagedParamIds, HardKeyCommand>();

        public KeyboardViewModel(IEnumerable<ManagedParamIds> rotateKeys)
        {
            WorkingOperationKeys = new List<ManagedParamIds>();
            WorkingRotateKeys = new List<ManagedParamIds>();
            UpDownKeys = new NamedList<ManagedParamIds, HardKeyCommand>();
            for (var id = ManagedParamIds.KeyboardFirst; id <= ManagedParamIds.FootSwitch2; id++)
            {
                WorkingOperationKeys.Add(id);
                _operationKeys.Add(new HardKeyCommand(id, KeyAction(id)));
            }
            WorkingRotateKeys.AddRange(rotateKeys);
            for (var id = ManagedParamIds.Updown1; id <= ManagedParamIds.Updown6; id++)
            {
                WorkingOperationKeys.Add(id);
                UpDownKeys.Add(new HardKeyCommand(id));
            }
        }

        public List<ManagedParamIds> WorkingOperationKeys { get; private set; }

        public List<ManagedParamIds> WorkingRotateKeys { get; private set; }

        public NamedList<ManagedParamIds, HardKeyCommand> UpDownKeys { get; private set; }

        /// <summary>
        /// The command of an operation key; null for a key that is no operation key.
        /// </summary>
        public HardKeyCommand GetKeyCommand(ManagedParamIds id)
        {
            return _operationKeys.TryGetItem(id);
        }

        private static Action<object> KeyAction(ManagedParamIds id)
        {
            switch (id)
            {
                case ManagedParamIds.Freeze:
                    return new FreezeAction().Action;
                case ManagedParamIds.Measure:
                    return parameter => ServiceManager.Instance.GetService<IMeasureService>().IsMeasureRunning = true;
                case ManagedParamIds.Print:
                case ManagedParamIds.StoretoHDD:
                case ManagedParamIds.StoretoUSB:
                case ManagedParamIds.FootSwitch:
                case ManagedParamIds.FootSwitch1:
                case ManagedParamIds.FootSwitch2:
                    return parameter => ServiceManager.Instance.GetService<IPrintService>().GetPressKeyAction(id.ToString()).Action(parameter);
                case ManagedParamIds.KeyboardB:
                case ManagedParamIds.KeyboardHarmonic:
                case ManagedParamIds.KeyboardM:
                case ManagedParamIds.KeyboardCF:
                case ManagedParamIds.KeyboardPDI:
                case ManagedParamIds.KeyboardTVI:
                case ManagedParamIds.KeyboardPW:
                case ManagedParamIds.KeyboardCW:
                case ManagedParamIds.KeyboardTDI:
                case ManagedParamIds.KeyboardD4:
                case ManagedParamIds.KeyboardDepth:
                case ManagedParamIds.KeyboardZoom:
                    return parameter => ModeKeys.Run(id, Convert.ToInt32(parameter));
            }
            return null;
        }
    }

    /// <summary>
    /// The command of one hard key, named by the key's id; a key the program has nothing for runs
    /// no action.
    /// </summary>
    public class HardKeyCommand : ButtonCommand, INamedObject<ManagedParamIds>
    {
        public HardKeyCommand(ManagedParamIds id, Action<object> action = null)
            : base(id.ToString(), action ?? (parameter => { }), null, id.ToString())
        {
            Id = id;
        }

        public ManagedParamIds Id { get; private set; }

        ManagedParamIds INamedObject<ManagedParamIds>.Name
        {
            get { return Id; }
        }
    }
}
