/*
 * One page of a tutorial step: its format, text, owning step and a list of replay image files,
 * which starts empty.
 */
using System;
using System.Collections.Generic;

namespace Alsaren.Models.SpecificImpl.Tutorials.Entities
{
    public class TutorialsPage
    {
        public TutorialsPage()
        {
            this.ReplayImageFiles = new List<string>();
        }
        public TutorialsPageFormatEnum Format { get; set; }

        public List<String> ReplayImageFiles { get; set; }

        public TutorialsStep Step { get; set; }
        public String Text { get; set; }
    }
}
