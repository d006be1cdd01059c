/*
 * Contract for a window that runs an action while it is shown modally.
 */
namespace Alsaren.Services.UIService.Templates
{
    using System;

    public interface IModalActionWindow
    {
        void DoModal(Action action);
    }
}
