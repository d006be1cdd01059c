/*
 * Hosts tutorial sub-panels grouped by panel state and shows the group matching State while the
 * panel is active. The constructor passes the groups from the overridable GetGroups to
 * InitializeSubPanels, which builds a state-to-panels map and a reverse panel-to-state map and
 * loads the default group into SubPanelsContainer. Changes to State or IsActive go through
 * OnStateChanged. It compares the group of the rendered window with the wanted state and either
 * swaps in the whole group or returns to its first panel. OnRenderWindowChanged keeps
 * CurrentSubPanel in step with the rendered window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Infrastructure;

namespace Alsaren.Presentation.Shell.TouchPanelModule.Tutorials
{
    /// <summary>
    /// Interaction logic for TutorialsPanelCommon.xaml
    /// </summary>
    public partial class TutorialsPanelCommon : UserControl
    {
        /// <summary>
        /// Sub-panel lists keyed by their state; rebuilt by InitializeSubPanels and read by
        /// OnStateChanged to find the group for the current state.
        /// </summary>
        protected readonly Dictionary<BaseState, IList<AlsarenWindow>> _subPanelGroups = new Dictionary<BaseState, IList<AlsarenWindow>>();
        /// <summary>
        /// Reverse lookup from each sub-panel instance to its state, used to tell which group the
        /// rendered window comes from; because it is keyed by instance, one window belongs to only
        /// one state.
        /// </summary>
        protected readonly Dictionary<AlsarenWindow, BaseState> _subPanelStateMap = new Dictionary<AlsarenWindow, BaseState>();

        public TutorialsPanelCommon()
        {
            InitializeComponent();

            // GetGroups is virtual and called from here, so an override runs before a derived
            // class's own constructor body.
            var panelGroups = GetGroups();
            InitializeSubPanels(panelGroups, ModePanelStates.Live);
        }

        protected virtual Dictionary<BaseState, IList<AlsarenWindow>> GetGroups()
        {
            // Each state gets its own TutorialsPanelNormal instance because InitializeSubPanels
            // throws if the same instance appears in two groups.
            var layoutDictionary = new Dictionary<BaseState, IList<AlsarenWindow>>();
            layoutDictionary[ModePanelStates.Freezed] = new List<AlsarenWindow>()
                                                       {
                                                           new TutorialsPanelNormal (),
                                                       };

            layoutDictionary[ModePanelStates.Live] = new List<AlsarenWindow>()
                                                    {
                                                        new TutorialsPanelNormal (),
                                                    };

            return layoutDictionary;
        }

        #region Dependency Properties

        /// <summary>
        /// Defaults to false, so nothing is switched until the panel is activated; the callback
        /// acts only on a false-to-true change.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive",
                                                                                                 typeof(bool),
                                                                                                 typeof(TutorialsPanelCommon), new FrameworkPropertyMetadata(default(bool),
                                                                                                                                                             OnIsActiveChangedCallback));

        /// <summary>
        /// Starts at Hidden, so the first visible state assigned counts as leaving Hidden and shows
        /// the first panel of its group.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State",
                                                                                      typeof(BaseState),
                                                                                      typeof(TutorialsPanelCommon), new FrameworkPropertyMetadata(ModePanelStates.Hidden, OnStateChangedCallback));


        public static readonly DependencyProperty SubPanelsProperty = DependencyProperty.Register("SubPanels"
            , typeof(IList<AlsarenWindow>)
            , typeof(TutorialsPanelCommon), new FrameworkPropertyMetadata(new List<AlsarenWindow>()));

        public static readonly DependencyProperty CurrentSubPanelProperty = DependencyProperty.Register("CurrentSubPanel", typeof(AlsarenWindow), typeof(TutorialsPanelCommon), new FrameworkPropertyMetadata(default(AlsarenWindow),null));
        public static readonly DependencyProperty IsShowSubPanelIndicatesProperty = DependencyProperty.Register("IsShowSubPanelIndicates", typeof(bool), typeof(TutorialsPanelCommon), new FrameworkPropertyMetadata(false));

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

        public bool IsShowSubPanelIndicates
        {
            get { return (bool)GetValue(IsShowSubPanelIndicatesProperty); }
            set { SetValue(IsShowSubPanelIndicatesProperty, value); }
        }


        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public BaseState State
        {
            get { return (BaseState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        #endregion

        #region Event Handlers

        static void OnStateChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var panel = sender as TutorialsPanelCommon;

            if (panel != null)
            {
                var oldState = (BaseState)e.OldValue;
                var newState = (BaseState)e.NewValue;

                // Only a change out of Hidden forces the first panel: Hidden to Live gives true,
                // while Live to Freezed gives false and only swaps groups if needed.
                Boolean showFirstInGroup = oldState == ModePanelStates.Hidden && newState != ModePanelStates.Hidden;

                panel.OnStateChanged(showFirstInGroup);
            }
        }

        static void OnIsActiveChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var oldValue = (bool)e.OldValue;
            var newValue = (bool)e.NewValue;

            // Only activation triggers a refresh, and it always asks for the first panel;
            // deactivation does nothing here.
            if (!oldValue && newValue)
            {
                var panel = sender as TutorialsPanelCommon;

                if (panel != null)
                {
                    panel.OnStateChanged(true);
                }
            }
        }

        void OnStateChanged(bool forceShowFirstPanelInGroup)
        {
            if (!IsActive || State == null || State == ModePanelStates.Hidden)
            {
                Logger.WriteLineVerbose("Render window no need changed!");
                return;
            }

            IList<AlsarenWindow> engagedSubPanels;
            BaseState currentState = GetState();
            // The lookup uses GetState rather than State, so a derived class can map the bound
            // state to another group key.
            bool valid = _subPanelGroups.TryGetValue(currentState, out engagedSubPanels);

            if (!valid)
            {
                Logger.WriteLineWarning("This panel not support current state:{0}", currentState == null ? "None" : currentState.Name);
                return;
            }

            // Finds the group of the rendered window: Hidden when nothing is rendered, and null
            // when the rendered window is not in the map.
            BaseState state = ParseRenderedWindowState();

            // The rendered window comes from another group, so the whole group is replaced. For
            // example, with State set to Freezed while the Live panel is rendered, the map yields
            // Live, which differs, so the Freezed list is loaded; CurrentSubPanel is not set here.
            if (state != currentState)
            {
                SubPanels = engagedSubPanels;
                SubPanelsContainer.ResetItemsInContent(engagedSubPanels);
                IsShowSubPanelIndicates = engagedSubPanels.Count > 1;
            }
            else if (forceShowFirstPanelInGroup)
            {
                
                // The same group is already shown, so it returns to its first panel unless the
                // rendered window and CurrentSubPanel are both already that panel.
                AlsarenWindow current = SubPanelsContainer.RenderedWindow,
                            first = engagedSubPanels[0];
                
                if ((!ReferenceEquals(first, current)) || !ReferenceEquals(CurrentSubPanel, first))
                {
                    CurrentSubPanel = first;
                    
                }
            }
        }

        /// <summary>
        /// Hook for derived classes to choose which state key selects the group; the base uses
        /// State unchanged.
        /// </summary>
        protected virtual BaseState GetState()
        {
            return State;
        }

        #endregion

        #region Helper Methods

        protected void InitializeSubPanels(Dictionary<BaseState, IList<AlsarenWindow>> subPanelGroups, BaseState defaultState)
        {
            if (subPanelGroups == null)
            {
                throw new ArgumentNullException("subPanelGroups");
            }

            // Both maps are cleared before validation, so an exception below leaves them holding
            // only the groups processed before the bad entry.
            _subPanelGroups.Clear();
            _subPanelStateMap.Clear();

            foreach (var kvp in subPanelGroups)
            {
                var state = kvp.Key;
                var panels = kvp.Value;

                if (state == null)
                {
                    throw new InvalidOperationException("Not support a null instance state!");
                }

                if (panels == null)
                {
                    throw new InvalidOperationException("Not support a null subpanel collection!");
                }

                _subPanelGroups.Add(kvp.Key, panels);

                foreach (var p in panels)
                {
                    if (p == null)
                    {
                        throw new InvalidOperationException("subpanel instance can't be null.");
                    }

                    // A panel listed twice, whether in one group or in two, is rejected because
                    // the reverse map holds one state per instance.
                    if (_subPanelStateMap.ContainsKey(p))
                    {
                        throw new InvalidOperationException("Not support duplicate subpanel instance!");
                    }

                    _subPanelStateMap[p] = state;
                }

                // The default group is loaded as soon as enumeration reaches it, and later groups
                // are still registered. Its list must not be empty, since index 0 is read, and if
                // no key equals defaultState nothing is loaded.
                if (defaultState != null && defaultState == kvp.Key)
                {
                    var subPanels = panels as IList<AlsarenWindow>;

                    SubPanels = subPanels;
                    SubPanelsContainer.ResetItemsInContent(subPanels);
                    CurrentSubPanel = subPanels[0];
                    IsShowSubPanelIndicates = subPanels.Count > 1;
                }
            }
        }

        private void OnRenderWindowChanged(object sender, EventArgs e)
        {
            // Render changes are ignored while inactive; activation then runs OnStateChanged with
            // the first panel forced.
            if (!IsActive)
            {
                return;
            }

            // update current subpanel
            AlsarenWindow window = SubPanelsContainer.RenderedWindow;
            
            // Only windows in the current SubPanels list update CurrentSubPanel; any other
            // rendered window is only logged.
            if (SubPanels != null && SubPanels.Contains(window))
            {
                CurrentSubPanel = SubPanelsContainer.RenderedWindow;
            }

            Logger.WriteLineVerbose("Render window changed to {0}", State);
        }

        private BaseState ParseRenderedWindowState()
        {
            BaseState state = ModePanelStates.Hidden;
            AlsarenWindow window = SubPanelsContainer.RenderedWindow;
            
            if (window != null)
            {
                // TryGetValue sets state to null when the window is not mapped, replacing the
                // Hidden default.
                _subPanelStateMap.TryGetValue(window, out state);
            }

            return state;
        }
        #endregion

    }
}
