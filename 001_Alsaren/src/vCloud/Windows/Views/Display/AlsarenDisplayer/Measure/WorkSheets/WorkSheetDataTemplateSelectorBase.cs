// Written for the build: the base of the worksheet cell selectors (FetalCompareTemplateSelector.cs), declared nowhere.
// Holds only what they use: the list each selector adds every item it is asked about to.
using System.Collections.Generic;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer.Measure.WorkSheets
{
    internal abstract class WorkSheetDataTemplateSelectorBase : DataTemplateSelector
    {
        /// <summary>
        /// The items this selector has picked a template for, in the order asked.
        /// </summary>
        protected List<object> DataList { get; } = new List<object>();
    }
}
