/*
 * Declares a settable integer level, a method returning an IDisposable, and ForceChangeState. The
 * contract fixes no link between the level, disposal and forced changes, so each implementer
 * defines how they interact.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.TouchPanelModule;
using System.Windows.Controls;
using Alsaren.Modules.SimpleUIModule.View.V2;
using Alsaren.Models.Base.ImageStorage;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.SimpleUIModule.View
{
    internal interface IStateChangedBreaker
    {
        int StateChangedBreakerLevel { get; set; }
        IDisposable CreateStateChangedBreaker();
        void ForceChangeState();
    }
}
