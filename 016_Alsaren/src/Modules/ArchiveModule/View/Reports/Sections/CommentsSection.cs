/*
 * Holds free-text comments for a report; the section counts as working only while the text is
 * non-empty, and deactivating the section empties the text.
 */
using System.Linq.Expressions;

namespace Alsaren.Modules.ArchiveModule.View.Reports.Sections
{
    public class CommentsSection : ReportSectionBase
    {
        private string _comments;

        public string Comments
        {
            get { return _comments; }
            set
            {
                if (_comments != value)
                {
                    _comments = value;
                    RaisePropertyChanged(() => Comments);
                }
            }
        }

        public override bool IsWorking
        {
            get { return !string.IsNullOrEmpty(Comments); }
        }

        public CommentsSection() : base("Comments")
        {
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // Clearing through the property raises a change notification, and it also makes
            // IsWorking false.
            if (!IsActive)
            {
                Comments = string.Empty;
            }
        }
    }
}
