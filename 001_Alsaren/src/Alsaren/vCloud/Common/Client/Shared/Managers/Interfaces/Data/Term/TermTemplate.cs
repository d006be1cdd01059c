/*
 * Named term template that owns a list of categories merged by name. Only Categories is a data
 * member; Name and Level are not, and CanDelete is true only at User level. Server-level adds
 * append the category as given. Other levels insert a new category at the front after stamping the
 * level onto its applications and their items, or pass the incoming applications on to the
 * existing category with that name.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Alsaren.IUS.Common.Utilities;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces.Data.Term
{
    [DataContract]
    public class TermTemplate
    {
        [IgnoreDataMember]
        public string Name { get; set; }

        [IgnoreDataMember]
        public TermElementLevel Level { get; set; }

        [IgnoreDataMember]
        public bool CanDelete => Level == TermElementLevel.User;

        [DataMember]
        public IList<TermCategory> Categories => _categories;
        private IList<TermCategory> _categories = new List<TermCategory>();

        public TermTemplate() { }

        public TermTemplate(string name, TermElementLevel level)
        {
            Name = name;
            Level = level;
        }

        public void AddCategory(TermCategory category, TermElementLevel level = TermElementLevel.User)
        {
            if (level == TermElementLevel.Server)
            {
                _categories.Add(category);
                return;
            }

            var exited = _categories.FirstOrDefault(m => m.Name == category.Name);
            if (exited == null)
            {
                category.Level = level;
                foreach (var application in category.Applications)
                {
                    application.Level = level;
                    foreach (var item in application.Items)
                    {
                        item.Level = level;
                    }
                }
                _categories.Insert(0, category);
            }
            else
            {
                // The applications are merged at the default User level, even when AddCategory was
                // called with another level.
                exited.AddApplications(category.Applications);
            }
        }

        public void AddCategories(IList<TermCategory> categories, TermElementLevel level = TermElementLevel.User)
        {
            foreach (var category in categories)
            {
                AddCategory(category, level);
            }
        }

        public void InsertCategory(TermCategory category)
        {
            var exited = _categories.FirstOrDefault(m => m.Name == category.Name);
            if (exited == null)
            {
                // Put at the front without changing levels; nothing happens if a category with
                // that name already exists.
                _categories.Insert(0, category);
            }
        }

        public void UpdateCategory(TermCategory oldCategory, TermCategory newCategory)
        {
            var cate = _categories.FirstOrDefault(m => m.Name == oldCategory.Name);
            if (cate != null)
            {
                // Only renames. The applications of newCategory are not copied.
                cate.Name = newCategory.Name;
            }
        }

        public void RemoveCategory(TermCategory category)
        {
            var cate = _categories.FirstOrDefault(m => m.Name == category.Name);
            if (cate != null)
            {
                _categories.Remove(cate);
            }
        }

        public override string ToString()
        {
            // Shows the translated name instead of the raw Name.
            return TranslateHelper.Translate(Name);
        }
    }
}
