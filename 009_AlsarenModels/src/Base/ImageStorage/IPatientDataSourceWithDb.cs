/*
 * Patient source with a database file, per-patient update and delete by key, and keys timed out at
 * a given time.
 */
using System;
using Alsaren.Infrastructure.Collections;

namespace Alsaren.Models.Base.ImageStorage
{
    public interface IPatientDataSourceWithDb : IPatientDataSource
    {
        string DbFilePath { get; }
         

        void UpdatePatientDb(IPatientInfo patient);

        void DeletePatientDb(Guid key);

        Guid[] GetTimeoutPatientKeys(DateTime time);
    }
}
