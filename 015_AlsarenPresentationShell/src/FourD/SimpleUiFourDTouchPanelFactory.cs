/*
 * Builds the 4D touch panel and its mode tabs. CreateTouchPanelViewModel supplies a
 * FourDPanelViewModels, and CreateTouchPanel keeps the base panel and listens for data context
 * changes. When the data context becomes a FourDPanelViewModels, each listed panel of a known mode
 * type gets a tab with the matching control, and the tab is added to the panel's mode list. A
 * press on a tab can force its mode active again.
 */
using System;
using System.Windows;
using Alsaren.Modules.FourD.View;
using Alsaren.Modules.FourD.View.ModeViewModels;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.FourD.D3;
using Alsaren.Presentation.Shell.FourD.D4;
using Alsaren.Presentation.Shell.FourD.D4FCut;
using Alsaren.Presentation.Shell.FourD.D4MCut;
using Alsaren.Presentation.Shell.FourD.STIC;
using Alsaren.Presentation.Shell.TouchPanelModule;

namespace Alsaren.Presentation.Shell.FourD
{
    public class SimpleUiFourDTouchPanelFactory : TouchPanelFactory
    {
        /// <summary>
        /// Set by CreateTouchPanel. The data context handler adds tabs through it, so
        /// CreateTouchPanel must run before the data context changes.
        /// </summary>
        private TouchKeysPanel _panel;

        public override TouchPanelViewModels CreateTouchPanelViewModel()
        {
            return new FourDPanelViewModels();
        }

        public override TouchKeysPanel CreateTouchPanel()
        {
            _panel = base.CreateTouchPanel();
            _panel.DataContextChanged += OnDataContextChanged;
            return _panel;
        }

        protected void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, including null, adds no tabs.
            if (e.NewValue is FourDPanelViewModels)
            {
                foreach (IPanel vm in ((FourDPanelViewModels)e.NewValue).Panels)
                {
                    // The checks run in order and the first match wins, so a view model matching
                    // more than one type gets the earlier tab. Panels of none of these types get
                    // no tab.
                    if (vm is D3ModeViewModel)
                    {
                        var d3Tab = new AlsarenTabItem
                            {
                                Content = new D3PanelCommon(),
                                DataContext = vm
                            };
                        Binding4D(d3Tab);
                        _panel.modePanel.Items.Add(d3Tab);
                    }
                    else if (vm is D3STICModeViewModel)
                    {
                        var d3Tab = new AlsarenTabItem
                        {
                            Content = new SticPanelCommon(),
                            DataContext = vm
                        };
                        Binding4D(d3Tab);
                        _panel.modePanel.Items.Add(d3Tab);
                    }
                    else if (vm is D4LiveMCutViewModels)
                    {
                        var d4Tab = new AlsarenTabItem
                        {
                            Content = new D4MCutPanelCommon(),
                            DataContext = vm
                        };
                        Binding4D(d4Tab);
                        _panel.modePanel.Items.Add(d4Tab);

                    }
                    else if (vm is D4SRVViewModel)
                    {
                        var d4Tab = new AlsarenTabItem
                        {
                            Content = new D4FCutPanelCommon(),
                            DataContext = vm
                        };
                        Binding4D(d4Tab);
                        _panel.modePanel.Items.Add(d4Tab);
                         
                    }
                    else if (vm is D4ModeViewModel)
                    {
                        var d4Tab = new AlsarenTabItem
                        {
                            Content = new D4PanelCommon(),
                            DataContext = vm         
                        };
                        Binding4D(d4Tab);
                        _panel.modePanel.Items.Add(d4Tab);
                    }
                }
            }
        }

        /// <summary>
        /// Every mode tab gets the same press handler.
        /// </summary>
        private void Binding4D(AlsarenTabItem d4Tab)
        {
            d4Tab.UserPressed += OnSubItemMouseUp;
        }

        private void OnSubItemMouseUp(object sender, EventArgs eventArgs)
        {
            var d4Tab = (AlsarenTabItem)sender;
            var vm = d4Tab.DataContext as D4ModeVMBase;
            // Only a tab whose view model is a D4ModeVMBase that is already active gets
            // ForceActive. Other presses do nothing here.
            if (vm != null && vm.IsActive)
            {
                vm.ForceActive();
            }
        }
    }
}
