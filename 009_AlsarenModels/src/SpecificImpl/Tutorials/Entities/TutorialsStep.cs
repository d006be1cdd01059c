/*
 * One step of a tutorial procedure: name, icon, position, owning procedure and its pages, with
 * Pages starting as an empty list.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Models.SpecificImpl.Tutorials.Entities
{
    public class TutorialsStep
    {
        public TutorialsStep()
        {
            this.Pages = new List<TutorialsPage>();
        }
        public String Icon { get; set; }

        public String Name { get; set; }
        public List<TutorialsPage> Pages { get; set; }

        public Int32 Position { get; set; }
        public TutorialsProcedure Procedure { get; set; }
    }
}
