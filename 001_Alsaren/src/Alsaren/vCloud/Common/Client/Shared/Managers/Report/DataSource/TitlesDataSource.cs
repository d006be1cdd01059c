/*
 * Supplies the report title choices. On construction it loads the stored ReportTitleInfo titles
 * into Sources, makes sure the current organization name is among them and selects it. Delete
 * changes only the in-memory list, and nothing is persisted until Save stores the whole list as a
 * new ReportTitleInfo.
 */
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces;
using Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Report;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Report.DataSource
{
    public class TitlesDataSource : ReportDataSource
    {
        private readonly ILocalDataManager _localDataManager;
        private readonly string _currentOrganizationName;

        public TitlesDataSource(ILocalDataManager localDataManager, string currentOrganizationName)
        {
            _localDataManager = localDataManager;
            _currentOrganizationName = currentOrganizationName;

            OnInitialize();
        }

        private void OnInitialize()
        {
            var titlesDef = _localDataManager.Get<ReportTitleInfo>(string.Empty);
            if (titlesDef?.Titles != null)
            {
                foreach (var s in titlesDef.Titles)
                {
                    Sources.Add(s);
                }
            }

            // Added at most once, so a stored list that already holds the name gets no duplicate.
            // Because this runs on every construction, the organization name comes back and is
            // selected even if it was deleted and saved before.
            if (!Sources.Contains(  _currentOrganizationName))
            {
                Sources.Add(_currentOrganizationName);
            }
            SelectedSource = _currentOrganizationName;
        }

        public void Save()
        {
            ReportTitleInfo rti = new ReportTitleInfo(Sources);
            _localDataManager.Store(rti);
        }

        public void Delete(string title)
        {
            if (Sources.Contains(title))
            {
                Sources.Remove(title);
            }
        }
    }
}
