/*
 * A biopsy settings group holding two choice parameters, line type and parallel-line distance, in
 * a new parameter list of its own. When the line-type selection changes, the distance choice is
 * shown only if the selected value is the parallel-line option, and hidden otherwise.
 */
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;

namespace Alsaren.Modules.SystemSettingModule.ViewModels.Specials
{
    public class BiopsyGroupViewModel:GroupViewModel
    {
        private readonly ChoicesViewModel _biopsyCenterLineType;
        private readonly ChoicesViewModel _biopsyParallelLineDistance;
        public const string ParameterKeyBiopsyLineType = "BiopsyLineType";
        public const string ParameterKeyBiopsyParallelLineDistance = "BiopsyParallelLineDistance";

        private const string ParameterValueBiopsyParallelLine = "BiopsyParallelLine";

        public BiopsyGroupViewModel(string name) : base(name)
        {
            this.Parameters = new NamedList<NamedViewModelBase>(null, 4);
            _biopsyCenterLineType = new ChoicesViewModel(ParameterKeyBiopsyLineType);
            Parameters.Add(_biopsyCenterLineType);
            _biopsyParallelLineDistance = new ChoicesViewModel(ParameterKeyBiopsyParallelLineDistance);
            Parameters.Add(_biopsyParallelLineDistance);
            _biopsyCenterLineType.SelectItemChanged += BiopsyCenterLineType_SelectItemChanged;
        }

        private void BiopsyCenterLineType_SelectItemChanged(object sender, System.EventArgs e)
        {
            // This runs only when the selection changes, so until the first change the distance
            // keeps whatever visibility its view model starts with.
            _biopsyParallelLineDistance.IsVisible = _biopsyCenterLineType.Values[_biopsyCenterLineType.SelectedIndex] ==  ParameterValueBiopsyParallelLine;
        }
    }
}
