/*
 * Node in the tutorial category tree. ParentCategory links upward, which
 * TutorialsProcedure.GetCategoriesToRoot walks; ChildCategories links downward. Both lists start
 * empty.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Models.SpecificImpl.Tutorials.Entities
{
    public class TutorialsCategory
    {
        public TutorialsCategory()
        {
            this.Procedures = new List<TutorialsProcedure>();
            this.ChildCategories = new List<TutorialsCategory>();
        }
        public List<TutorialsCategory> ChildCategories { get; set; }

        public String Name { get; set; }
        public TutorialsCategory ParentCategory { get; set; }

        public List<TutorialsProcedure> Procedures { get; set; }
        public Int32 Rank { get; set; }

        /// <summary>
        /// 返回一个按照深度优先顺序遍历的所有categories.
        /// </summary>
        public List<TutorialsCategory> TranverseCategories()
        {
            // Builds the list depth first, with each node before its children: a root with
            // children A (holding A1) and B gives root, A, A1, B.
            var categories = new List<TutorialsCategory>() { this };

            foreach (var childCategory in this.ChildCategories)
            {
                categories.AddRange(childCategory.TranverseCategories());
            }

            return categories;
        }
    }
}
