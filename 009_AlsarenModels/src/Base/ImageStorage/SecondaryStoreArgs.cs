/*
 * Carries the inputs for a secondary store: the configuration, image type id, async flag, per-area
 * visual states and optional extra commands. The configuration is fixed by the constructor, while
 * Initialize and SetExtraCommand fill the rest afterwards. Initialize copies the given states into
 * a new dictionary instead of keeping the caller's one.
 */
using System.Collections.Generic;
using Alsaren.Enums;
using Alsaren.Infrastructure.Enums;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Models.Base.ImageStorage
{
    public class SecondaryStoreArgs
    {
        public string ImageTypeId { get; private set; }
        public bool CanAsync { get; private set; }
        public IStoreConfiguration Configuration { get; }
        public IReadOnlyDictionary<ReferenceAreaEnum, BaseState> VisualStates { get; private set; }
        public ExtraCommand ExtraCommand { get; private set; }

        public SecondaryStoreArgs(IStoreConfiguration config)
        {
            Configuration = config;
        }

        public void Initialize(string imageTypeId, bool canAsync, ReferenceAreaEnum activeArea, IReadOnlyDictionary<ReferenceAreaEnum, BaseState> states)
        {
            ImageTypeId = imageTypeId;
            CanAsync = canAsync;
            var dic = new Dictionary<ReferenceAreaEnum, BaseState>();
            foreach (var state in states)
            {
                // For a non-VRD type with active area A, an area B in any other state is stored as
                // FreezedSingle. A itself, areas already FreezedSingle, and every area of a VRD
                // store keep their given state.
                if (imageTypeId != VrdImageType.Instance.Id && state.Value != Visuals.VisualStates.FreezedSingle && state.Key != activeArea)
                {
                    dic.Add(state.Key, Visuals.VisualStates.FreezedSingle);
                }
                else
                {
                    dic.Add(state.Key, state.Value);
                }
            }
            // The exposed dictionary is the new copy, so later changes to the caller's states do
            // not reach these args.
            VisualStates = dic;
        }

        public void SetExtraCommand(ExtraCommand extraCommand)
        {
            this.ExtraCommand = extraCommand;
        }
    }
}
