/*
 * Contract for a touch keys panel whose WPF Visibility can be read and set, and which takes tab
 * generators typed only as object, so the interface places no type on them.
 */
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Parameters;

namespace Alsaren.Modules.TouchPanelModule
{
    public interface ITouchKeysPanel // TouchKysPanel的接口
    {
        Visibility Visibility { get; set; }

        void RegisterTabGenerator(object tabGenerator);
    }
}
