/*
 * Builds the mode object for a visual from its meta. Create first looks up the meta's name in a
 * static table of constructors, so a listed name gets its specific class. An unlisted name falls
 * back on the meta's MetaMode: Tissue, Flow and Doppler give the plain mode of that kind, and any
 * other value gives null. Each mode is built from the meta's name, the visual and the meta itself.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Visuals;
using Alsaren.Models.SpecificImpl.FourDMode;
using Alsaren.Models.SpecificImpl.Modes.CBI;
using Alsaren.Modules.ECG.Modes;

namespace Alsaren.Models.SpecificImpl.Modes
{
    /// <summary>
    /// Written from its callers: the mode a mode meta makes for a visual (ModeMeta.CreateModeHandle,
    /// which the start sets), of the class the touch panel's pages match for its name; a name not
    /// listed makes the plain mode of its meta mode.
    /// </summary>
    public static class ModeFactory
    {
        /// <summary>
        /// A collection initializer calls Add, so a repeated key would throw when the class is
        /// first used. Keys match case-sensitively, with the default string comparer.
        /// </summary>
        private static readonly Dictionary<string, Func<string, IVisual, IModeMeta, IMode>> Modes =
            new Dictionary<string, Func<string, IVisual, IModeMeta, IMode>>
            {
                { N.B, (n, v, m) => new TwoDMode(n, v, m) },
                { N.Har, (n, v, m) => new HarMode(n, v, m) },
                { N.CFI, (n, v, m) => new CFMode(n, v, m) },
                { N.TVI, (n, v, m) => new TVIMode(n, v, m) },
                { N.EI, (n, v, m) => new EIMode(n, v, m) },
                { N.FM, (n, v, m) => new FMMode(n, v, m) },
                { N.TVM, (n, v, m) => new TVMMode(n, v, m) },
                { N.TherapyI, (n, v, m) => new TherapyIMode(n, v, m) },
                { N.PWD, (n, v, m) => new PWMode(n, v, m) },
                { N.TVD, (n, v, m) => new TDMode(n, v, m) },
                { N.TM, (n, v, m) => new MMode(n, v, m) },
                { N.CBI, (n, v, m) => new CBIMode(n, v, m) },
                { N.CBISync, (n, v, m) => new CBISyncMode(n, v, m) },
                { N.PT, (n, v, m) => new ECGMode(n, v, m) },
                { N.V3D, (n, v, m) => new Tissue3DMode(n, v, m) },
                { N.FREE3D, (n, v, m) => new Free3DMode(n, v, m) },
                { N.RT3D, (n, v, m) => new Tissue4DMode(n, v, m) },
            };

        public static IMode Create(ModeMeta meta, IVisual visual)
        {
            Func<string, IVisual, IModeMeta, IMode> create;
            // meta.Name must not be null, because a Dictionary lookup throws on a null key.
            if (Modes.TryGetValue(meta.Name, out create))
            {
                return create(meta.Name, visual, meta);
            }
            switch (meta.MetaMode)
            {
                case MetaModeEnum.Tissue:
                    return new TissueMode(meta.Name, visual, meta);
                case MetaModeEnum.Flow:
                    return new FlowMode(meta.Name, visual, meta);
                case MetaModeEnum.Doppler:
                    return new DopplerMode(meta.Name, visual, meta);
                // An unlisted name whose MetaMode is none of the three gives null, so callers must
                // handle a missing mode.
                default:
                    return null;
            }
        }
    }
}
