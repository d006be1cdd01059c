using System.Configuration;
using System.Data.Entity;
using System.Data.SqlClient;
using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ArchiveModule
{
    /// <summary>
    /// The archive's database (Entity Framework 6 on SQL Server): the patients, their exams, scans
    /// and clip images under Entity Framework's default table and key names (ExamInfoes,
    /// Patient_Pkey, ...). The connection string "PatientDbContext" of the program's config names
    /// the file database (AttachDBFilename); it is created on first use. A read-only context
    /// tracks no changes.
    /// </summary>
    public class PatientDbContext : DbContext
    {
        static PatientDbContext()
        {
            Database.SetInitializer(new CreateDatabaseIfNotExists<PatientDbContext>());
        }

        public PatientDbContext()
            : this(false)
        {
        }

        public PatientDbContext(bool readOnly)
            : this("name=PatientDbContext", readOnly)
        {
        }

        private PatientDbContext(string nameOrConnectionString, bool readOnly)
            : base(nameOrConnectionString)
        {
            Configuration.AutoDetectChangesEnabled = !readOnly;
            Configuration.ProxyCreationEnabled = false;
            Configuration.LazyLoadingEnabled = false;
        }

        /// <summary>
        /// The database an import reads: a data export's backup restored as PatientDbExport on
        /// the archive's server.
        /// </summary>
        public const string ExportDatabaseName = "PatientDbExport";

        /// <summary>
        /// The connection to the export database: the archive's server, catalog PatientDbExport.
        /// </summary>
        public static string ExportConnectionString
        {
            get
            {
                var builder = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["PatientDbContext"].ConnectionString)
                {
                    AttachDBFilename = string.Empty,
                    InitialCatalog = ExportDatabaseName
                };
                return builder.ConnectionString;
            }
        }

        public static PatientDbContext ForExportDatabase(bool readOnly)
        {
            return new PatientDbContext(ExportConnectionString, readOnly);
        }

        public DbSet<PatientInfo> Patients { get; set; }

        public DbSet<ExamInfo> Exams { get; set; }

        public DbSet<ScanInfo> Scans { get; set; }

        public DbSet<ClipImage> Images { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The keys the records carry, and the collections Entity Framework fills (the
            // read-only views of the same lists are not mapped); a clip's addition shares its
            // clip's key, the GYN/OB info are columns of their exam, a scan's application is
            // stored as its ApplicationInfoXml.
            var patients = modelBuilder.Entity<PatientInfo>();
            patients.HasKey(x => x.Pkey).Ignore(x => x.ExamInfos);
            patients.HasMany(x => x.ExamEntities).WithRequired(x => x.Patient).WillCascadeOnDelete(true);

            var exams = modelBuilder.Entity<ExamInfo>();
            exams.HasKey(x => x.ExamId).Ignore(x => x.ScanInfos);
            exams.HasMany(x => x.ScanEntities).WithRequired(x => x.Exam).WillCascadeOnDelete(true);

            var scans = modelBuilder.Entity<ScanInfo>();
            scans.HasKey(x => x.ScanId).Ignore(x => x.ClipboardImages).Ignore(x => x.ApplicationInfo);
            scans.HasMany(x => x.ImageEntities).WithRequired(x => x.Scan).WillCascadeOnDelete(true);

            modelBuilder.Entity<ClipImage>().HasKey(x => x.ImageId).HasOptional(x => x.ClipImageAddition).WithRequired(x => x.ClipImage);
            modelBuilder.Entity<ClipImageAddition>().HasKey(x => x.ImageId);
            modelBuilder.ComplexType<PatientGYNInfo>();
            modelBuilder.ComplexType<PatientOBInfo>().Ignore(x => x.ExamInfo).Ignore(x => x.GestationalAgeOrigin);
        }
    }
}
