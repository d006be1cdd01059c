/*
 * Hosts the sub-panels (AlsarenWindow instances) that belong to each state, showing the group for
 * the current State and tracking which one is displayed. InitializeSubPanels fills a
 * state-to-panels map and a reverse panel-to-states map, and can show a default group at once.
 * Changes to State, to IsActive (false to true) and to DataContext all lead to OnStateChanged,
 * which swaps the container's items or re-selects the group's first panel. The container's
 * render-window event and the list box selection keep CurrentSubPanel in step with what is
 * displayed, and decide whether the page indicator is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Alsaren.Controls.Interfaces;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Modules.FourD.View.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel;

namespace Alsaren.Presentation.Shell.FourD.CommonPanel
{
    /// <summary>
    /// FourDCommonPanel.xaml 的交互逻辑
    /// </summary>
    public partial class FourDCommonPanel : System.Windows.Controls.UserControl
    {
        #region Fields

        /// <summary>
        /// State-to-panels groups, filled only by InitializeSubPanels and looked up by
        /// OnStateChanged with the current State.
        /// </summary>
        private readonly Dictionary<BaseState, IList<AlsarenWindow>> _subPanelGroups = 
            new Dictionary<BaseState, IList<AlsarenWindow>>();

        /// <summary>
        /// Reverse map from a panel to every state whose group lists it; a panel shared by two
        /// groups ends up with both states, each listed once.
        /// </summary>
        private readonly Dictionary<AlsarenWindow, List<BaseState>> _subPanelStateMap = 
            new Dictionary<AlsarenWindow, List<BaseState>>();

        private bool _isShowSubPanelIndicates;

        #endregion

        #region DP

        public IList<AlsarenWindow> SubPanels
        {
            get { return (IList<AlsarenWindow>)GetValue(SubPanelsProperty); }
            set { SetValue(SubPanelsProperty, value); }
        }

        public AlsarenWindow CurrentSubPanel
        {
            get { return (AlsarenWindow)GetValue(CurrentSubPanelProperty); }
            set { SetValue(CurrentSubPanelProperty, value); }
        }

        /// <summary>
        /// Shows or collapses the indicator by MaxHeight (100 or 0); the early return skips the
        /// layout write when the value is unchanged.
        /// </summary>
        private bool IsShowSubPanelIndicates
        {
            get { return _isShowSubPanelIndicates; }
            set
            {
                if (_isShowSubPanelIndicates == value)
                {
                    return;
                }

                _isShowSubPanelIndicates = value;
                panelIndicator.MaxHeight = _isShowSubPanelIndicates ? 100 : 0;
            }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Reuses ModeCommonPanel's property with a default of false; only the false-to-true edge
        /// triggers a refresh.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            ModeCommonPanel.IsActiveProperty.AddOwner(typeof(FourDCommonPanel),
                                      new FrameworkPropertyMetadata(false, OnIsActiveChangedCallback));

        public BaseState State
        {
            get { return (BaseState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// The default ThreeDModeStates.None is treated by OnStateChanged as nothing to render.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            ModeCommonPanel.StateProperty.AddOwner(typeof(FourDCommonPanel),
                                                     new FrameworkPropertyMetadata(Alsaren.Models.FourDMode.ThreeDModeStates.None,
                                                                                   OnStateChangedCallback));

        public static readonly DependencyProperty SubPanelsProperty =
            ModeCommonPanel.SubPanelsProperty.AddOwner(typeof (FourDCommonPanel));

        public static readonly DependencyProperty CurrentSubPanelProperty =
            ModeCommonPanel.CurrentSubPanelProperty.AddOwner(typeof (FourDCommonPanel));

        #endregion

        #region ctor

        public FourDCommonPanel()
        {
            // Because IsActive defaults to false, a DataContext change raised before the control
            // is active stops at OnStateChanged's guard.
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        #endregion
        
        #region DP Callbacks

        private static void OnStateChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var commonPanel = sender as FourDCommonPanel;
            if (commonPanel != null)
            {
                var oldState = (BaseState)e.OldValue;
                var newState = (BaseState)e.NewValue;

                // The force flag is true only when leaving Hidden, for example Hidden to any
                // visible state; other transitions still refresh but keep the displayed panel when
                // the group is unchanged.
                commonPanel.OnStateChanged(oldState == ModePanelStates.Hidden && newState != ModePanelStates.Hidden);
            }
        }

        private static void OnIsActiveChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var oldActive = (bool)e.OldValue;
            var newActive = (bool)e.NewValue;

            // Deactivation does nothing; only becoming active forces a refresh with the group's
            // first panel.
            if (oldActive == false && newActive == true)
            {
                var commonPanel = sender as FourDCommonPanel;
                if (commonPanel != null)
                {
                    commonPanel.OnStateChanged(true);
                }
            }
        }
        #endregion
        
        #region Public methods

        /// <summary>
        /// Replaces all earlier groups, throwing on a null map, null state, null list or null
        /// panel. When defaultState matches a key, that group is shown immediately and its first
        /// panel is selected; a null defaultState only stores the groups.
        /// </summary>
        public void InitializeSubPanels(
            Dictionary<BaseState, IList<AlsarenWindow>> subPanelGroups,
            BaseState defaultState)
        {
            if (subPanelGroups == null)
            {
                throw new ArgumentNullException("subPanelGroups");
            }
            _subPanelGroups.Clear();
            _subPanelStateMap.Clear();
            foreach (var kvp in subPanelGroups)
            {
                var state = kvp.Key;
                var subPanels = kvp.Value;
                if (state == null)
                {
                    throw new InvalidOperationException("Not support a null instance state!");
                }
                if (subPanels == null)
                {
                    throw new InvalidOperationException("Not support a null subpanel collection!");
                }
                _subPanelGroups.Add(kvp.Key, subPanels);
                foreach (var subPanel in subPanels)
                {
                    if (subPanel == null)
                    {
                        throw new InvalidOperationException("subpanel instance can't be null.");
                    }
                    // Adds the state to a panel's list without duplicating it, creating the list
                    // the first time the panel is seen.
                    if (_subPanelStateMap.ContainsKey(subPanel))
                    {
                        if (_subPanelStateMap[subPanel] != null)
                        {
                            if (!_subPanelStateMap[subPanel].Contains(state))
                            {
                                _subPanelStateMap[subPanel].Add(state);
                            }
                        }
                        else
                        {
                            _subPanelStateMap[subPanel] = new List<BaseState> {state};
                        }
                    }
                    else
                    {
                        _subPanelStateMap[subPanel] = new List<BaseState> {state};
                    }
                }
                if (defaultState != null && defaultState == kvp.Key)
                {
                    SubPanels = subPanels;
                    subPanelsContainer.ResetItemsInContent(kvp.Value);  //init SubPanelContainer

                    CurrentSubPanel = kvp.Value[0];
                    // The indicator appears only when the group has more than one panel to switch
                    // between.
                    IsShowSubPanelIndicates = kvp.Value.Count > 1;
                }
            }
        }

        #endregion

        #region Private methods
        
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnStateChanged(true);
        }

        private void OnStateChanged(bool forceShowFirstPanelInGroup)
        {
            // Nothing is rendered while inactive or while State is null or None.
            if (!(IsActive && State != null && State != Alsaren.Models.FourDMode.ThreeDModeStates.None))
            {
                Logger.WriteLineVerbose("Render window no need changed!");
                return;
            }
            //do the render things.
            IList<AlsarenWindow> targetSubPanels;
            // A state without a registered group leaves the displayed panels untouched and only
            // logs a warning.
            var isSupportCurrentState = _subPanelGroups.TryGetValue(this.State, out targetSubPanels);

            if (!isSupportCurrentState)
            {
                Logger.WriteLineWarning("This panel not support current state:{0}", State != null ? State.Name : "None");
                return;
            }

            var availableStates = ParseRenderedWindowState();
            // Rebuilds when the rendered panel does not belong to the new state, or the stored
            // list differs in order or identity. Example: groups X = [A, B] and Y = [B, C] with B
            // rendered; switching from X to Y finds Y among B's states, but [B, C] differs from
            // [A, B], so the container is reset.
            if (!availableStates.Contains(State) || !IsSubPanelEqauls(targetSubPanels, SubPanels))
            {
                // CurrentSubPanel is not assigned in this branch.
                SubPanels = targetSubPanels;
                subPanelsContainer.ResetItemsInContent(targetSubPanels);

                IsShowSubPanelIndicates = targetSubPanels.Count > 1;
            }
            else if (forceShowFirstPanelInGroup)
            {
                // With an unchanged group, a forced refresh returns to the first panel when either
                // the container or CurrentSubPanel is on another panel.
                var currentRenderPanel = subPanelsContainer.RenderedWindow;
                var firstPanel = targetSubPanels[0];
                if (firstPanel != currentRenderPanel || CurrentSubPanel != firstPanel)
                {
                    CurrentSubPanel = firstPanel;
                }
            }
        }

        /// <summary>
        /// Copies the container's rendered window into CurrentSubPanel only while active and only
        /// if that window is in the current SubPanels list.
        /// </summary>
        private void OnRenderWindowChanged(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            var windowRendered = subPanelsContainer.RenderedWindow;
            if (SubPanels != null && SubPanels.Contains(windowRendered))
            {
                CurrentSubPanel = subPanelsContainer.RenderedWindow;
            }

            Logger.WriteLineVerbose("Render window changed to {0}", State);
        }

        /// <summary>
        /// Returns the states of the rendered panel, or an empty list when nothing is rendered or
        /// the panel is unmapped.
        /// </summary>
        private List<BaseState> ParseRenderedWindowState()
        {
            var result = new List<BaseState>();
            var currentRenderedWindow = subPanelsContainer.RenderedWindow;
            if (currentRenderedWindow != null)
            {
                // TryGetValue sets result to null on a miss, so the list is re-created to keep the
                // return value non-null.
                if (!_subPanelStateMap.TryGetValue(currentRenderedWindow, out result) || result == null)
                {
                    result = new List<BaseState>();
                }
            }
            return result;
        }

        /// <summary>
        /// Order-sensitive, element-by-element Equals; a null list or differing counts gives false,
        /// so a null SubPanels always leads to a rebuild.
        /// </summary>
        private bool IsSubPanelEqauls(IList<AlsarenWindow> oldPanels, IList<AlsarenWindow> newPanels)
        {
            if (oldPanels == null || newPanels == null || oldPanels.Count != newPanels.Count)
            {
                return false;
            }
            var count = oldPanels.Count;
            for (int i = 0; i < count; i++)
            {
                if (!Equals(oldPanels[i], newPanels[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listbox = sender as ListBox;
            if (listbox != null && listbox.SelectedItem != null)
            {
                // CurrentSubPanel and the container's render window are updated inside the
                // animation callback.
                var animationSupport = ServiceManager.Instance.GetService<IAnimationSupport>();
                var currentSubPanel = listbox.SelectedItem as AlsarenWindow;
                animationSupport.ShowPanelAnimation(
                    subPanelsContainer,
                    currentSubPanel,
                    () =>
                    {
                        CurrentSubPanel = currentSubPanel;
                        subPanelsContainer.SetRenderWindowManually(CurrentSubPanel);
                    });

                // A TouchRotatePanel selection sets the view model's IsInTouch3DRotatePanel flag
                // and hides the indicator; any other selection clears the flag and shows the
                // indicator when SubPanels has more than one panel.
                if (currentSubPanel is TouchRotatePanel)
                {
                    var d4VM = DataContext as D4ModeVMBase;
                    if (d4VM != null)
                    {
                        d4VM.IsInTouch3DRotatePanel = true;
                    }
                    IsShowSubPanelIndicates = false;
                }
                else
                {
                    var d4VM = DataContext as D4ModeVMBase;
                    if (d4VM != null)
                    {
                        d4VM.IsInTouch3DRotatePanel = false;
                    }
                    IsShowSubPanelIndicates = SubPanels.Count > 1;
                }
            }
        }
        #endregion
    }
}
