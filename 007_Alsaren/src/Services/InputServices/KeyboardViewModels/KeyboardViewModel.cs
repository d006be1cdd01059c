using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Services.InputServices.KeyboardViewModels
{
    /// <summary>
    /// Written from its callers: the keys of the hard keyboard. A connected keyboard works the
    /// operation keys (the ids up to the second foot switch), its rotaries among them, and the
    /// up/down keys (Updown1..Updown6); with no keyboard no key works.
    /// </summary>
    public class KeyboardViewModel
    {
        private readonly NamedList<ManagedParamIds, HardKeyCommand> _operationKeys = new NamedList<ManagedParamIds, HardKeyCommand>();

        public KeyboardViewModel(bool connected, IEnumerable<ManagedParamIds> rotateKeys)
        {
            WorkingOperationKeys = new List<ManagedParamIds>();
            WorkingRotateKeys = new List<ManagedParamIds>();
            UpDownKeys = new NamedList<ManagedParamIds, HardKeyCommand>();
            if (!connected)
            {
                return;
            }
            for (var id = ManagedParamIds.KeyboardFirst; id <= ManagedParamIds.FootSwitch2; id++)
            {
                WorkingOperationKeys.Add(id);
                _operationKeys.Add(new HardKeyCommand(id));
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
    }

    /// <summary>
    /// The command of one hard key, named by the key's id.
    /// </summary>
    public class HardKeyCommand : ButtonCommand, INamedObject<ManagedParamIds>
    {
        public HardKeyCommand(ManagedParamIds id)
            : base(id.ToString(), id.ToString())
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
