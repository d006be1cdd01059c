/*
 * Declares the contract of an activation-aware exam list view model. It exposes the exams and
 * their selection, a filter predicate with a FilterChanged event, and the archive provider and
 * source folder. It also exposes the selected clip images, flattened across view, clip and scan
 * types.
 */
using System;
using System.Collections.ObjectModel;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Commands;
using Alsaren.Infrastructure.DataTypes;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;

using Alsaren.Modules.ArchiveModule.View.ViewExames;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Services.MessageService;

using Alsaren.Models.Base;

namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public interface IExamsViewModel : IActiveAware
    {
        event EventHandler FilterChanged;

        ArchiveProviderBase Provider { get; }

        String SourceFolder { get; set; }

        FlattenedObservableCollection<ViewModeImage, ClipImage, ScanInfo> SelectedClipImages { get; }

        ExamsWrapper ExamsWrapper { get; set; }

        ReadOnlyObservableCollection<ExamInfo> Exams { get; }

        ExamInfo SelectedExamInfo { get; set; }

        ItemSelectActionEnum ItemsAction { get; set; }

        Func<ExamInfo, bool> Filter { get; set; }

        ObservableCollection<ExamInfo> SelectedExamInfos { get; }

        void ClipImagesReloaded();

        void SelectAll();

        /// <summary>
        /// Takes the source as a read-only observable collection, so the implementer can follow its
        /// changes but cannot alter it.
        /// </summary>
        void SetSourceExams(ReadOnlyObservableCollection<ExamInfo> sourceExams);

        void UnSelect();

        void UpdateExamsSelection(string deletedExamId, PatientInfo patient);
    }
}
