using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// Written from its callers: the archive database's upkeep that the reset of the test data
    /// runs: the patients' records deleted, and a database (the export database) dropped.
    /// </summary>
    public static class DbVersionHelper
    {
        /// <summary>
        /// Deletes every patient of the archive with their exams, scans and images.
        /// </summary>
        public static void DeleteAllPatientData()
        {
            using (var db = new PatientDbContext(false))
            {
                db.Patients.RemoveRange(db.Patients.ToList());
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Drops the database the connection string names (its catalog), if the server has it.
        /// </summary>
        public static void DropDatabase(string connectionString)
        {
            var builder = new SqlConnectionStringBuilder(connectionString);
            var name = builder.InitialCatalog;
            builder.InitialCatalog = "master";
            using (var connection = new SqlConnection(builder.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                command.CommandText =
                    "IF DB_ID(@name) IS NOT NULL BEGIN " +
                    "DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@name) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@name); " +
                    "EXEC (@sql) END";
                command.Parameters.AddWithValue("@name", name);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
