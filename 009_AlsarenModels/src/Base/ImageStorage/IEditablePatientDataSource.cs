/*
 * Editable database-backed patient source with a recycle source, demo patient infos and a patient
 * map that is loaded, searched by key or predicate, and added to.
 */
using System;
using System.Collections.Generic;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IEditablePatientDataSource : IPatientDataSourceWithDb
    {
        IPatientDataSourceWithDb RecycleSource { get; }

        IReadableList<IPatientInfo> DemoPatientInfos { get; }

        void LoadPatientsToMap();

        void InitDemoPatientsFromMap();

        IPatientProfile GetPatientFromMap(Guid key);

        IPatientProfile GetPatientFromMap(Func<IPatientProfile, bool> predicate);

        IEnumerable<IPatientProfile> GetPatientsFromMap(Func<IPatientProfile, bool> predicate);

        void AddPatientToMap(IPatientInfo patient);

        /// <summary>
        /// Exam and image deletions are moves to recycle, keyed by patient and exam id, plus an
        /// image id for images.
        /// </summary>
        void MoveDeletingExamToRecycle(IPatientInfo patient, string examId);

        void MoveDeletingImageToRecycle(IPatientInfo patient, string examId, string imageId);

        void SavePatient(IPatientInfo patient);
    }

}
