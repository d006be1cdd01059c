/*
 * Presents one enum-valued string parameter as two independent toggles, A and B. Each toggle is
 * labeled with one of the two enum values left after the optional "all" and "nothing" values are
 * removed. The nested adapter translates in both directions: toggle changes become a parameter
 * value, and parameter changes set the toggles' indexes. A ProcessingBreaker is paused while the
 * adapter updates the toggles, so those updates are not written back to the parameter as if the
 * user had made them. The view model's own value and index hooks are empty because the adapter
 * does all the syncing.
 */
using System;
using Alsaren.DataManager.Infrastructure;
using Alsaren.Infrastructure.ViewModelAdapters;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Infrastructure.ViewModels.RedefineViewModels;
using Alsaren.Modules.TouchPanelModule.ViewModelAdapters;

namespace Alsaren.Presentation.ViewModels.TouchPanel.ViewModelAdapters
{
    public class DualBoolViewModel : NamedViewModelBase, IDualToggleSelector
    {
        private readonly BoolViewModel _itemA;
        private readonly BoolViewModel _itemB;

        public BoolViewModel ItemA { get { return _itemA; } }
        public BoolViewModel ItemB { get { return _itemB; } }

        public DualBoolViewModel(string name, RecordParams parameterId, string selectedAllValue, string selecteNotiongValue = null)
            : base(name)
        {
            _itemA = new BoolViewModel("A");
            _itemB = new BoolViewModel("B");
            // The adapter subscribes to both items in its constructor, so ItemA and ItemB must be
            // created before it.
            Adapter = new DualBoolAdapter(parameterId, selectedAllValue, selecteNotiongValue, this);
        }

        public override void UpdateValues(params string[] displayValues)
        {
        }

        protected override void OnIndexChanging(int index)
        {
        }

        protected override void OnIndexChanged()
        {
        }

        private class DualBoolAdapter : StringParameterAdapter
        {
            private readonly string _selectedAllValue;
            private readonly string _selecteNotiongValue;

            private readonly DualBoolViewModel _targetViewModel;

            /// <summary>
            /// Paused only inside OnParamterValueChanged; toggle events that arrive while it is
            /// paused are ignored.
            /// </summary>
            private readonly Alsaren.Models.Base.Utilities.ProcessingBreaker _parameterValueChangedBreaker;

            public DualBoolAdapter(RecordParams parameterId, string selectedAllValue, string selecteNotiongValue, DualBoolViewModel targetViewModel)
                : base(parameterId)
            {
                _selectedAllValue = selectedAllValue;
                _selecteNotiongValue = selecteNotiongValue;

                _targetViewModel = targetViewModel;
                TargetViewModel = _targetViewModel;

                _targetViewModel.ItemA.IsCheckedChanged += OnItemIsCheckedChanged;
                _targetViewModel.ItemB.IsCheckedChanged += OnItemIsCheckedChanged;

                _parameterValueChangedBreaker = new Alsaren.Models.Base.Utilities.ProcessingBreaker();
            }

            protected override void OnParamterMetaChanged()
            {
                var meta = Meta as Alsaren.Models.Base.ParamMetas.EnumMeta;
                if (meta == null)
                {
                    throw new InvalidOperationException(string.Format("StringParameterAdapter meta can only support EnumMeta."));
                }

                // Works on a copy so that removing the special values leaves the meta untouched.
                // Remove drops the first match and ignores absent or null values; for example,
                // values All, X, Y with "all" set to All leave X for A and Y for B.
                var enumValues = new System.Collections.Generic.List<string>(meta.Values);

                enumValues.Remove(_selectedAllValue);
                enumValues.Remove(_selecteNotiongValue);
                (ValuesCount) = enumValues.Count;

                // Exactly two values must remain, otherwise this throws; ValuesCount is already
                // set to the remaining count before that check.
                if (enumValues.Count == 2)
                {
                    _targetViewModel.ItemA.Description = enumValues[0];
                    _targetViewModel.ItemB.Description = enumValues[1];
                }
                else
                {
                    throw new ArgumentOutOfRangeException("DualBoolAdapter can only support two values.");
                }
            }

            private void OnItemIsCheckedChanged(object sender, EventArgs e)
            {
                // Skips checked changes that the adapter itself causes while it mirrors the
                // parameter onto the toggles.
                if (_parameterValueChangedBreaker.Paused)
                {
                    return;
                }

                var parameter = Parameter as Alsaren.Models.Base.Parameters.StringParameter;
                if (parameter != null)
                {
                    // When both are checked, the "all" value is written if one was given.
                    // Otherwise the toggle that raised the event wins: checking B while A is
                    // already checked writes B's description.
                    if (_targetViewModel.ItemA.IsChecked && _targetViewModel.ItemB.IsChecked)
                    {
                        if (string.IsNullOrEmpty(_selectedAllValue))
                        {
                            var item = sender as BoolViewModel;
                            if (item == _targetViewModel.ItemA)
                            {
                                parameter.Value = _targetViewModel.ItemA.Description;
                            }
                            else if (item == _targetViewModel.ItemB)
                            {
                                parameter.Value = _targetViewModel.ItemB.Description;
                            }
                        }
                        else
                        {
                            parameter.Value = _selectedAllValue;
                        }
                    }
                    else if (!_targetViewModel.ItemA.IsChecked && !_targetViewModel.ItemB.IsChecked)
                    {
                        // When both are cleared, the "nothing" value is written if one was given.
                        // Otherwise the parameter is left as it is and re-applied to the toggles,
                        // which sets one of them back on.
                        if (!string.IsNullOrEmpty(_selecteNotiongValue))
                        {
                            parameter.Value = _selecteNotiongValue;
                        }
                        else
                        {
                            OnParamterValueChanged(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // When exactly one toggle is checked, its description becomes the value.
                        parameter.Value = _targetViewModel.ItemA.IsChecked ? _targetViewModel.ItemA.Description : _targetViewModel.ItemB.Description;
                    }
                }
            }

            protected override void OnParamterValueChanged(object sender, EventArgs e)
            {
                // Index changes made inside this block raise checked events, which
                // OnItemIsCheckedChanged skips while the breaker is paused.
                using (_parameterValueChangedBreaker.PauseProcessing())
                {
                    var parameter = Parameter as Alsaren.Models.Base.Parameters.StringParameter;
                    if (parameter != null)
                    {
                        // The "all" value sets both indexes to 1, and the "nothing" value sets
                        // both to 0.
                        if (parameter.Value == _selectedAllValue)
                        {
                            _targetViewModel.ItemA.Index = _targetViewModel.ItemB.Index = 1;
                        }
                        else if (parameter.Value == _selecteNotiongValue)
                        {
                            _targetViewModel.ItemA.Index = _targetViewModel.ItemB.Index = 0;
                        }
                        else
                        {
                            // For any other value, A is set to 1 only when the value equals A's
                            // description, and B takes the opposite of A. So a value matching
                            // neither description still leaves B at 1.
                            _targetViewModel.ItemA.Index = string.Equals(parameter.Value, _targetViewModel.ItemA.Description) ? 1 : 0;
                            _targetViewModel.ItemB.Index = _targetViewModel.ItemA.IsChecked ? 0 : 1;
                        }
                    }
                }
            }
        }
    }
}
