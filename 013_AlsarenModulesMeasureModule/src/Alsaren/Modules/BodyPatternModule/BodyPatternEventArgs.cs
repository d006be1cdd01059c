/*
 * Carries a chosen body pattern and an optional category as event data. The category is fixed at
 * construction, but the pattern can be reassigned later.
 */
using System;

namespace Alsaren.Modules.BodyPatternModule
{
    public class BodyPatternEventArgs:EventArgs
    {
        public string Category { get; private set; }
        public BodyPatternInfo SelectedBodyPattern { get; set; }

        public BodyPatternEventArgs(BodyPatternInfo selectedBodyPatern,string category=null)
        {
            SelectedBodyPattern = selectedBodyPatern;
            Category = category;
        }
    }
}
