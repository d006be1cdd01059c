/*
 * Describes one tutorial procedure: icons, path, presets, steps and the category it sits in.
 * GetCategoriesToRoot builds the list of categories from the procedure's own category up to the
 * tree root. It does this by following ParentCategory links, and it caches the result on first
 * use.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Models.SpecificImpl.Tutorials.Entities
{
    public class TutorialsProcedure
    {
        /// <summary>
        /// Null means the path has not been built yet. Once built it is returned as is, so later
        /// changes to Category or to parent links are not reflected.
        /// </summary>
        private List<TutorialsCategory> _categoriesToRoot = null;

        public TutorialsProcedure()
        {
            this.Steps = new List<TutorialsStep>();
            this.Presets = new List<String>();
        }

        public String ActiveIcon { get; set; }

        /// <summary>
        /// Can be null.
        /// </summary>
        public String Author { get; set; }
        public TutorialsCategory Category { get; set; }
        public DateTime LastModifyTime { get; set; }
        public String Name { get; set; }
        public String NormalIcon { get; set; }
        public String Path { get; set; }

        public List<String> Presets { get; set; }
        public String PreviewImage { get; set; }
        public String SelectedIcon { get; set; }

        public List<TutorialsStep> Steps { get; set; }

        /// <summary>
        /// Can be null.
        /// </summary>
        public String Version { get; set; }

        /// <summary>
        /// Find the category path up to the root.
        /// </summary>
        public List<TutorialsCategory> GetCategoriesToRoot()
        {
            if (this._categoriesToRoot != null)
            {
                // The cached list itself is returned, so a caller that edits it changes what every
                // later call returns.
                return _categoriesToRoot;
            }
            else
            {
                _categoriesToRoot = new List<TutorialsCategory>();
                var category = this.Category;
                while (true)
                {
                    // A null Category ends the walk at once and caches an empty list.
                    if (category == null)
                    {
                        break;
                    }

                    // Nearest first: for a procedure in A1, whose parent is A, whose parent is
                    // Root, the result is A1, A, Root.
                    _categoriesToRoot.Add(category);

                    category = category.ParentCategory;
                }

                return _categoriesToRoot;
            }
        }
    }
}
