/*
 * Page view model for the Lorvizo plugin that must be disposed and exposes the selected exam
 * record read-only.
 */
using System;
using Alsaren.vCloud.Common.Client.Shared.Common.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Plugins.Lorvizo.ViewModels;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Page
{
    public interface ILorvizoPageViewModel : IPageViewModel, IDisposable
    {
        ExamRecordViewModel SelectedExamRecord { get; }
    }
}
