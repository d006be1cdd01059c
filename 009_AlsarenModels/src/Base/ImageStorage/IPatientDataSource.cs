/*
 * Patient source with a type and root path that lists patients by sort rule and filter, adds them
 * as copies or not, deletes them, and declares events for added, updated and deleted profiles.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IPatientDataSource
    {
        PatientDataSourceType Type { get; }

        string RootPath { get; }

        event EventHandler<IPatientProfile> PatientAdded;

        event EventHandler<IPatientProfile> PatientUpdated;

        event EventHandler<IPatientProfile> PatientDeleted;
        
        IEnumerable<IPatientProfile> GetPatients(SortRule sort, string filter);
        
        void AddPatient(IPatientInfo sourcePatient, bool isCopy);

        void DeletePatient(IPatientProfile profile);

        int ConsumeMaxImageIndex(IPatientProfile profile);
    }

}
