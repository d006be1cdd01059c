/*
 * Three window states, Normal, Edit and RenameInEdit, with implicit values 0 to 2 in that order.
 */
using Alsaren.Models.Base.Visuals;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;
using System.Windows.Threading;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;

namespace Alsaren.Modules.ProbApplicationModule.View
{
    public enum WindowStateEnum
    {
        Normal,
        Edit,
        RenameInEdit
    }
}
