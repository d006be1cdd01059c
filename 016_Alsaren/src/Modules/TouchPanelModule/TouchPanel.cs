/*
 * Declares two touch panel contracts. IPanel is a named, activation-aware panel with a view mode,
 * a state, a description, bottom keys and a PanelStateChanged event. ISubPanelContainer exposes
 * its subpanels as a named list.
 */
using System;
using System.Collections.ObjectModel;

using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;
using Alsaren.Utilities;
using Alsaren.Controls.Layouts;
using Alsaren.Models.SpecificImpl;
using Alsaren.Models.Base.Visuals;

using System.Windows.Interop;

namespace Alsaren.Modules.TouchPanelModule
{
    public interface IPanel : IActiveAware, INamedObject<string>
    {
        PanelViewModeEnum NormalView { get; set; }

        BaseState State { get; set; }

        string Description { get; }

        ObservableCollection<NamedViewModelBase> BottomKeys { get; }

        /// <summary>
        /// Carries a plain EventArgs, so the new state is not in the event data.
        /// </summary>
        event EventHandler PanelStateChanged;
    }

    public interface ISubPanelContainer
    {
        INamedList<ISubPanel> SubPanels { get; }
    }
}
