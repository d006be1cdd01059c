/*
 * A term category that owns a list of applications merged by name. The list is serialized under
 * the name Applications through a private property, and the public Applications view returns that
 * same list object. A server-level add appends without any checks. Any other level either inserts
 * a new application at the front, stamping the level onto it and its items, or merges the items
 * and undefined summaries into the existing application with that name.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    [DataContract]
    public class TermCategory : TermElement
    {
        [DataMember(Name = "Applications")]
        private List<TermApplication> _applications { get; set; }
        [IgnoreDataMember]
        public IList<TermApplication> Applications => _applications;

        public TermCategory(string name, TermElementLevel level = TermElementLevel.User)
            : base(name)
        {
            Level = level;
            TermType = TermType.Category;
            _applications = new List<TermApplication>();
        }

        public void AddApplication(TermApplication application, TermElementLevel level = TermElementLevel.User)
        {
            if (level == TermElementLevel.Server)
            {
                _applications.Add(application);
                return;
            }

            // Matching is by Name only. Server-level adds can leave duplicate names, and then the
            // first one found receives the merge.
            var exited = Applications.FirstOrDefault(m => m.Name == application.Name);
            if (exited == null)
            {
                application.Level = level;
                foreach (var item in application.Items)
                {
                    item.Level = level;
                }
                // Inserted at index 0, so the most recently added new application comes first.
                _applications.Insert(0, application);
            }
            else
            {
                // Merged items always go in at User level, whatever level was passed to this
                // method.
                exited.AddItems(application.Items, TermElementLevel.User);
                if (application.UnDefinedSummaries != null)
                {
                    exited.AddUndefinedSummaries(application.UnDefinedSummaries);
                }
            }
        }

        public void AddApplications(IList<TermApplication> applications, TermElementLevel level = TermElementLevel.User)
        {
            foreach (var application in applications)
            {
                AddApplication(application, level);
            }
        }

        public void InsertApplication(TermApplication application)
        {
            var exited = Applications.FirstOrDefault(m => m.Name == application.Name);
            if (exited == null)
            {
                // Inserts through the public view, which is the same list, without changing any
                // levels; an existing name means nothing happens.
                Applications.Insert(0, application);
            }
        }

        public void UpdateApplication(TermApplication oldApplication, TermApplication newApplication)
        {
            var app = _applications.FirstOrDefault(m => m.Name == oldApplication.Name);
            if (app != null)
            {
                // Only the name is copied from newApplication. Its items and level are ignored.
                app.Name = newApplication.Name;
            }
        }

        public void RemoveApplication(TermApplication application)
        {
            var app = _applications.FirstOrDefault(m => m.Name == application.Name);
            if (app != null)
            {
                _applications.Remove(app);
            }
        }
    }
}
