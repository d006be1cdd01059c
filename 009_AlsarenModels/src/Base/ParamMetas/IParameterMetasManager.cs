/*
 * Holds parameter metas per MetaModeEnum, indexed by that key, under a root path.
 * OnModeMetaInitialized takes a mode and pairs with the ModeMetaInitialized event, whose payload
 * is also the mode.
 */
using System;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base;

namespace Alsaren.Models.Base.ParamMetas
{
    public interface IParameterMetasManager
    {
        event EventHandler<IMode> ModeMetaInitialized;

        string RootPath { get; }

        IParameterMetas this[MetaModeEnum key] { get; }

        void OnModeMetaInitialized(IMode mode);
    }
}
