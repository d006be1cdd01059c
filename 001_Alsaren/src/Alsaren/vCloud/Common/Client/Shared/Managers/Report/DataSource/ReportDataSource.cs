/*
 * Base for report pickers: holds a list of source strings, empty after construction, and the
 * currently selected string; subclasses fill the list and set the selection.
 */
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Report.DataSource
{
    public abstract class ReportDataSource
    {
        private string _selectedSource;
        private readonly List<string> _sources;
        public IList<string> Sources { get { return _sources; } }
        public string SelectedSource
        {
            get
            {
                return _selectedSource;
            }
            // Only assigns the value; it raises nothing and does not check that the value is in
            // Sources.
            set
            {
                if (_selectedSource != value)
                {
                    _selectedSource = value;
                }
            }
        }

        public ReportDataSource()
        {
            _sources = new List<string>();
        }
    }
}
