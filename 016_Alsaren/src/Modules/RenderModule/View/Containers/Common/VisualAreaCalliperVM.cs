/*
 * A view model that implements IDisposable with an empty Dispose, so disposing it releases nothing
 * and has no effect.
 */
namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    using System;
    using System.Windows;
    using Alsaren.Infrastructure;
    using Alsaren.Infrastructure.Enums;
    using Alsaren.Infrastructure.ViewModels;
    using Alsaren.Models.Base.Parameters;
    using Alsaren.Services.SystemServices;
    using Alsaren.Modules.RenderModule.View.Adorners;

    /// <summary> Class VisualAreaCalliperVM </summary>
    public class VisualAreaCalliperVM : ViewModel,IDisposable
    {
        public void Dispose()
        {
        }
    }
}
