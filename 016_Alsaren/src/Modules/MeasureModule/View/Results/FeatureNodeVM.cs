/*
 * Mirrors a measured feature as a tree node for display, with value nodes for the feature's values
 * and child nodes for its child features, and keeps both in step through the feature's change
 * events. Assigning Feature is the single entry point. It detaches from the previous feature,
 * tears down all existing nodes, attaches to the new one and replays its current values and
 * children as Set changes, so the same handlers build the initial state. Child nodes recurse one
 * level deeper, and Dispose clears Feature so a whole subtree detaches when its root is disposed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Alsaren.Infrastructure.Collections;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Modules.MeasureModule.Results;

namespace Alsaren.Modules.MeasureModule.View.Results
{
    public class FeatureNodeVM : ActivableViewModel, INamedObject<string>, IDisposable
    {
        private IMeasuredFeature _feature;
        private bool _isExpanded;

        /// <summary>
        /// Contains all child features, including those invisible ones
        /// </summary>
        public ObservableCollection<FeatureNodeVM> ChildFeatures { get; private set; }

        public ObservableCollection<ValueNodeVM> Values { get; private set; }

        /// <summary>
        /// Follows the feature's ShowChildFeatures flag; with no feature attached the node stays
        /// expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            private set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged(() => IsExpanded);
                }
            }
        }

        internal IMeasuredFeature Feature
        {
            get
            {
                return _feature;
            }

            set
            {
                // Reassigning the same instance does nothing, so handlers are never subscribed
                // twice.
                if (!ReferenceEquals(_feature, value))
                {
                    if (_feature != null)
                    {
                        _feature.ValuesChanged -= OnValuesChanged;
                        _feature.ChildFeaturesChanged -= OnChildFeaturesChanged;
                        _feature.IndexInResultsChanged -= OnIndexInResultsChanged;
                        _feature.ShowChildFeaturesChanged -= OnFeatureShowChildFeaturesChanged;
                    }
                    
                    //Clear values or these values will not be used again
                    foreach (var child in ChildFeatures)
                    {
                        // Disposing a child sets its Feature to null, which runs this same setter
                        // on it and detaches its whole subtree before the list is cleared.
                        child.Dispose();
                    }
                    foreach (var valueNode in Values)
                    {
                        // Nulling MeasuredValue unhooks the value node's Updated handler and hides
                        // it, so a removed node no longer reacts to the old value.
                        valueNode.MeasuredValue = null;
                    }

                    ChildFeatures.Clear();
                    Values.Clear();

                    _feature = value;

                    if (_feature != null)
                    {
                        _feature.ValuesChanged += OnValuesChanged;
                        _feature.ChildFeaturesChanged += OnChildFeaturesChanged;
                        _feature.IndexInResultsChanged += OnIndexInResultsChanged;
                        _feature.ShowChildFeaturesChanged += OnFeatureShowChildFeaturesChanged;

                        //Old values have been cleared, so these events must be raised explicitly in order to notify
                        OnIndexInResultsChanged(this.Feature, EventArgs.Empty);
                        // Values and children are passed in as Set changes; because both lists
                        // were just cleared, no Set can find an existing node and throw.
                        OnValuesChanged(this, new DictionaryChangedArgs<string, ValueBase>(ValueChangedAction.Set, _feature.Values.ToArray()));
                        OnChildFeaturesChanged(this, new DictionaryChangedArgs<string, IMeasuredFeature>(ValueChangedAction.Set, _feature.ChildFeatures.ToArray()));
                    }

                    // This also runs for null, so after Dispose the description is empty, the node
                    // is hidden and IsExpanded is true.
                    Description = _feature != null ? _feature.Name : String.Empty;
                    UpdateVisibility();
                    OnFeatureShowChildFeaturesChanged(null, null);
                }
            }
        }

        private void OnFeatureShowChildFeaturesChanged(object sender, EventArgs e)
        {
            if(_feature != null)
            {
                this.IsExpanded = _feature.ShowChildFeatures;
            }
            else
            {
                this.IsExpanded = true;
            }
        }

        public string Name { get; private set; }

        public string IndexInResults { get; private set; }

        internal int Level { get; private set; }

        /// <summary>
        /// Level is 0 for top-level nodes; a new node has no content yet, so UpdateVisibility
        /// starts it hidden.
        /// </summary>
        public FeatureNodeVM(string name, int level = 0)
        {
            Name = name;
            Level = level;
            Values = new ObservableCollection<ValueNodeVM>();
            ChildFeatures = new ObservableCollection<FeatureNodeVM>();
            UpdateVisibility();
        }

        private void OnIndexInResultsChanged(object sender, EventArgs eventArgs)
        {
            // Nodes below level 0 leave IndexInResults null; the index is formatted with the
            // invariant culture, so 3 becomes "3".
            if (Level == 0)
            {
                //Only show indices of top-level features
                IndexInResults = _feature.IndexInResults.ToString(CultureInfo.InvariantCulture);
                RaisePropertyChanged(() => IndexInResults);
            }
        }

        private void OnChildFeaturesChanged(object sender, DictionaryChangedArgs<string, IMeasuredFeature> e)
        {
            foreach (var modifiedItem in e.ModifiedItems)
            {
                // Nodes are matched to changes by exact, case-sensitive Name, so names must be
                // unique among one feature's children.
                var viewModel = ChildFeatures.FirstOrDefault(x => string.Equals(x.Name, modifiedItem.Name));
                
                if (modifiedItem.Action == ValueChangedAction.Remove)
                {
                    //ViewModel exists, but the feature can not be found(removed), destroy the viewmodel
                    if (viewModel != null)
                    {
                        ChildFeatures.Remove(viewModel);
                        viewModel.Dispose();
                    }
                }
                else if (modifiedItem.Action == ValueChangedAction.Set)
                {
                    //Add new ViewModel
                    if (viewModel == null)
                    {
                        // Children sit one level below their parent, and assigning Feature replays
                        // the child's own values and children immediately.
                        viewModel = new FeatureNodeVM(modifiedItem.Name, this.Level + 1);
                        viewModel.Feature = modifiedItem.NewValue;
                        ChildFeatures.Add(viewModel);
                    }
                    else
                    {
                        // A Set for a name that already has a node means the change stream and the
                        // node list disagree.
                        throw new InvalidOperationException();
                    }
                }
                else if (modifiedItem.Action == ValueChangedAction.Replace)
                {
                    //Just update feature
                    if (viewModel != null)
                    {
                        // A Replace for an unknown name is ignored rather than creating a node.
                        viewModel.Feature = modifiedItem.NewValue;             
                    }
                }
            }

            UpdateVisibility();
        }

        private void OnValuesChanged(object sender, DictionaryChangedArgs<string, ValueBase> e)
        {
            foreach (var modifiedItem in e.ModifiedItems)
            {
                var vm = Values.FirstOrDefault(x => String.Equals(x.Name, modifiedItem.Name));
                if (modifiedItem.Action == ValueChangedAction.Remove)
                {
                    if (vm != null)
                    {
                        Values.Remove(vm);
                        vm.MeasuredValue = null;
                    }
                }
                else if (modifiedItem.Action == ValueChangedAction.Set)
                {
                    if (vm == null)
                    {
                        // Value nodes take this node's Level, not Level + 1, so their indent
                        // matches the feature they belong to.
                        vm = new ValueNodeVM(modifiedItem.Name, this.Level, modifiedItem.NewValue);

                        Values.Add(vm);
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
                else if (modifiedItem.Action == ValueChangedAction.Replace)
                {
                    //Just update value
                    if (vm != null)
                    {
                        vm.MeasuredValue = modifiedItem.NewValue;
                    }
                }
            }
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // The counts include hidden children and value nodes, so a feature is shown if it has
            // any entry at all; one with no values and no child features is hidden.
            IsVisible = ChildFeatures.Count + Values.Count > 0;
        }

        public void Dispose()
        {
            Feature = null; //Reset everything
        }
    }
}
