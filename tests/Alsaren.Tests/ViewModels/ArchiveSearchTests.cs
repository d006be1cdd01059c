/*
 * Subclasses SearchPanelViewModel only to reach ExecuteSearch, then checks the filter it publishes
 * against three patients held in memory. Each search raises PatientFilterChanged, and the handler
 * compiles PatientFilter into a delegate that LINQ applies. A ModelSettings instance lives for the
 * test and is disposed after it.
 */
using System;
using System.Linq;
using Alsaren.Modules.ArchiveModule.View.Archive;
using Alsaren.Modules.ExamInfoModule;
using Alsaren.Tests.Models;
using Xunit;

namespace Alsaren.Tests.ViewModels
{
    /// <summary>
    /// The archive's search panel turns the typed text into the patient filter its panel hands to
    /// the patient manager; here the filter runs over patients in memory.
    /// </summary>
    [Collection("Foundation statics")]
    public class ArchiveSearchTests : IDisposable
    {
        private readonly ModelSettings _settings = new ModelSettings();

        public void Dispose() => _settings.Dispose();

        private class SearchPanel : SearchPanelViewModel
        {
            public void Search() => ExecuteSearch();
        }

        private static PatientInfo Patient(string id, string family, string first, DateTime? birthDay)
        {
            return new PatientInfo(Guid.NewGuid()) { PatientId = id, SecondId = string.Empty, FamilyName = family, FirstName = first, BirthDay = birthDay };
        }

        [Fact]
        public void ASearchNarrowsThePatientsByNameAndByBirthDay()
        {
            var patients = new[]
            {
                Patient("P-1", "Lind", "Anna", new DateTime(1980, 5, 17)),
                Patient("P-2", "Berg", "Olle", new DateTime(1975, 1, 2)),
                Patient("P-3", "Lindqvist", "Eva", null),
            };
            var panel = new SearchPanel();
            Func<PatientInfo, bool> filter = null;
            // The delegate is set only when the event fires; a search that raised none would leave
            // it null, and Where would throw.
            panel.PatientFilterChanged += (sender, e) => filter = panel.PatientFilter.Compile();

            // "Lind" matches both Lind and Lindqvist, so Anna and Eva come back in array order.
            panel.Condition = "Lind";
            panel.Search();
            Assert.Equal(new[] { "Anna", "Eva" }, patients.Where(filter).Select(p => p.FirstName));

            // Formatted with the current culture's short date pattern, e.g. 1/2/1975 under en-US,
            // so only Olle matches.
            panel.Condition = new DateTime(1975, 1, 2).ToString("d");
            panel.Search();
            Assert.Equal(new[] { "Olle" }, patients.Where(filter).Select(p => p.FirstName));

            // An empty condition keeps all three, including Eva, who has no birth day.
            panel.Condition = string.Empty;
            panel.Search();
            Assert.Equal(3, patients.Count(filter));
        }
    }
}
