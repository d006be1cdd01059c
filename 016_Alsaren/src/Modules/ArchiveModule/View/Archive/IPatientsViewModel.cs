/*
 * Declares the contract of a patient list view model. Patients appear as PatientInfoProxy items
 * and are selected singly or in multiples according to a WPF SelectionMode. They are filtered by a
 * predicate over PatientInfo and searched through a SearchPanelViewModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Enums;
using Alsaren.Infrastructure.Utilities;
using Alsaren.Infrastructure.ViewModels;

using Alsaren.Models.Base.Parameters;
using Alsaren.Modules.ExamInfoModule;


namespace Alsaren.Modules.ArchiveModule.View.Archive
{
    public interface IPatientsViewModel
    {
        event EventHandler FilterChanged;

        PatientsWrapper PatientsWrapper { get; }

        ReadOnlyObservableCollection<PatientInfoProxy> Patients { get; }

        PatientInfoProxy SelectedPatientInfo { get; set; }

        bool IsTriggerByListview { get; }

        Func<PatientInfo, bool> Filter { get; }

        Boolean IsLazyLoad { get; }

        Boolean IsWorkOrder { get; }

        Boolean SupportSorting { get; }

        ItemSelectActionEnum ItemsAction { get; }

        SelectionMode SelectionMode { get; set; }

        ReadOnlyObservableCollection<PatientInfoProxy> SelectedPatients { get; }

        SearchPanelViewModel SearchViewModel { get; }

        void UpdatePatientsSelection();

        void ClearSelection();

        /// <summary>
        /// Receives removed and added items as plain lists, the same shape WPF's
        /// SelectionChangedEventArgs carries, so a view can pass a selection change straight
        /// through.
        /// </summary>
        void UpdateSelection(IList removedItems, IList addedItems);

        void SelectAll();

        void SelectCurrent();

        void UnSelect();
    }
}
