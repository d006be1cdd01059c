/*
 * Swaps groups of sub-panel windows in the mode panel as its State and IsActive properties change.
 * InitializeSubPanels fills two maps: each state to its ordered panels, and each panel back to its
 * state. OnStateChanged compares the state of the currently rendered window with State. It then
 * either loads a new panel group into subPanelsContainer or moves back to the first panel of the
 * current group. List selection and render-window changes keep CurrentSubPanel in step with the
 * container, and selection also sets the view model's NormalView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Alsaren.Controls.Interfaces;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.Interfaces;
using Alsaren.Models.Base;
using Alsaren.Modules.TouchPanelModule.CommonPanel;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule.CustomControls;

namespace Alsaren.Presentation.Shell.TouchPanelModule.CommonPanel
{
    public partial class ModeCommonPanel : UserControl
    {
        /// <summary>
        /// Maps each state to its panels in display order. Index 0 is the panel shown when a group
        /// is forced back to its start.
        /// </summary>
        private readonly Dictionary<BaseState, IList<AlsarenWindow>> _subPanelGroups = new Dictionary<BaseState, IList<AlsarenWindow>>();
        /// <summary>
        /// Reverse lookup from panel to owning state. Because duplicates are rejected, each panel
        /// belongs to exactly one state.
        /// </summary>
        private readonly Dictionary<AlsarenWindow, BaseState> _subPanelStateMap = new Dictionary<AlsarenWindow, BaseState>();

        public ModeCommonPanel()
        {
            // Subscribed before InitializeComponent, so a DataContext assigned while the XAML
            // loads also triggers a refresh.
            DataContextChanged += OnDataContextChanged;

            InitializeComponent();
        }

        #region Properties

        #region IsActive

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ModeCommonPanel),
            new FrameworkPropertyMetadata(false, OnIsActiveChangedCallback));

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// IsActive property did changed callback..
        /// </summary>
        /// <param name="sender">ModeCommonPanel's instance.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnIsActiveChangedCallback(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Only a false-to-true transition refreshes, and it forces the first panel of the
            // group. Deactivation does nothing here.
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            // 从 非激活 状态 转到 激活状态，需要刷新界面。
            if (!oldValue && newValue)
            {
                ModeCommonPanel switcher = sender as ModeCommonPanel;
                if (switcher != null)
                {
                    switcher.OnStateChanged(true);
                }
            }
        }

        #endregion IsActive

        #region State

        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(BaseState), typeof(ModeCommonPanel),
            new FrameworkPropertyMetadata(ModePanelStates.Hidden, OnStateChangedCallback));

        public BaseState State
        {
            get { return (BaseState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        /// <summary>
        /// state property did changed callback..
        /// </summary>
        /// <param name="sender">ModeCommonPanel's instance.</param>
        /// <param name="e">Event arguments.</param>
        private static void OnStateChangedCallback(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The first panel is forced only when leaving Hidden. For example, Hidden to A forces
            // it, while A to B just swaps the group.
            ModeCommonPanel switcher = sender as ModeCommonPanel;
            if (switcher != null)
            {
                BaseState oldState = (BaseState)e.OldValue;
                BaseState newState = (BaseState)e.NewValue;
                switcher.OnStateChanged(oldState == ModePanelStates.Hidden && newState != ModePanelStates.Hidden);
            }
        }

        #endregion State

        #region Sub panels

        public static readonly DependencyProperty SubPanelsProperty =
            DependencyProperty.Register("SubPanels", typeof(IList<AlsarenWindow>), typeof(ModeCommonPanel),
            new FrameworkPropertyMetadata(new List<AlsarenWindow>()));

        /// <summary>
        /// SubPanels property.
        /// </summary>
        public IList<AlsarenWindow> SubPanels
        {
            get { return (IList<AlsarenWindow>)GetValue(SubPanelsProperty); }
            set { SetValue(SubPanelsProperty, value); }
        }

        public static readonly DependencyProperty CurrentSubPanelProperty =
            DependencyProperty.Register("CurrentSubPanel", typeof(AlsarenWindow), typeof(ModeCommonPanel),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// CurrentSubPanel property.
        /// </summary>
        public AlsarenWindow CurrentSubPanel
        {
            get { return (AlsarenWindow)GetValue(CurrentSubPanelProperty); }
            set { SetValue(CurrentSubPanelProperty, value); }
        }

        public static readonly DependencyProperty IsShowSubPanelIndicatesProperty =
            DependencyProperty.Register("IsShowSubPanelIndicates", typeof(bool), typeof(ModeCommonPanel),
            new FrameworkPropertyMetadata(false));

        /// <summary>
        /// IsShowSubPanelIndicates property.
        /// </summary>
        public bool IsShowSubPanelIndicates
        {
            get { return (bool)GetValue(IsShowSubPanelIndicatesProperty); }
            set { SetValue(IsShowSubPanelIndicatesProperty, value); }
        }

        #endregion Subpanels

        #endregion Properties

        #region Methods

        /// <summary>
        /// Both maps are cleared first, so each call replaces all earlier groups. A throw partway
        /// through leaves only the groups processed before it.
        /// </summary>
        public virtual void InitializeSubPanels(
            Dictionary<BaseState, IList<AlsarenWindow>> subPanelGroups,
            BaseState defaultState)
        {
            if (subPanelGroups == null)
            {
                throw new ArgumentNullException("subPanelGroups");
            }
            _subPanelGroups.Clear();
            _subPanelStateMap.Clear();
            foreach (KeyValuePair<BaseState, IList<AlsarenWindow>> kvp in subPanelGroups)
            {
                BaseState modeState = kvp.Key;
                IList<AlsarenWindow> subPanels = kvp.Value;

                if (modeState == null)
                {
                    throw new InvalidOperationException("Not support a null instance state!");
                }
                if (subPanels == null)
                {
                    throw new InvalidOperationException("Not support a null subpanel collection!");
                }
                _subPanelGroups.Add(kvp.Key, subPanels);

                foreach (AlsarenWindow panel in subPanels)
                {
                    if (panel == null)
                    {
                        throw new InvalidOperationException("subpanel instance can't be null.");
                    }
                    // A panel shared between two groups is rejected, because the reverse map could
                    // then give only one state for it.
                    if (_subPanelStateMap.ContainsKey(panel))
                    {
                        throw new InvalidOperationException("Not support duplicate subpanel instance!");
                    }
                    _subPanelStateMap[panel] = modeState;
                }

                // The default group is loaded directly, without checking IsActive. An empty
                // default group makes the [0] access throw.
                if (defaultState != null && defaultState == kvp.Key)
                {
                    IList<AlsarenWindow> defaultPanels = subPanels;
                    // Set subpanels..
                    SubPanels = defaultPanels;
                    subPanelsContainer.ResetItemsInContent(defaultPanels);
                    // Ensure current selection panel.
                    CurrentSubPanel = defaultPanels[0];

                    IsShowSubPanelIndicates = defaultPanels.Count > 1;
                }
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnStateChanged(true);
        }

        /// <summary>
        /// Acts only while active and in a non-Hidden, non-null state. A state with no registered
        /// group logs a warning and leaves the panels unchanged.
        /// </summary>
        private void OnStateChanged(bool forceShowFirstPanelInGroup)
        {
            if (IsActive && State != null && State != ModePanelStates.Hidden)
            {
                IList<AlsarenWindow> subpanels;
                BaseState currentState = State;

                bool hasStateMode = _subPanelGroups.TryGetValue(currentState, out subpanels);
                if (!hasStateMode)
                {
                    Logger.WriteLineWarning("This panel not support current state:{0}",
                        currentState == null ? "None" : currentState.Name);
                    return;
                }

                // Finds the state that the visible window belongs to. If it differs from State,
                // the container still shows another group and must be reloaded.
                BaseState renderedPanelState = ParseRenderedWindowState();
                if (renderedPanelState != currentState)
                {
                    // Set subpanels..
                    SubPanels = subpanels;
                    // This branch does not set CurrentSubPanel, so the selection follows whatever
                    // the container reports after the reset.
                    subPanelsContainer.ResetItemsInContent(subpanels);

                    // is show subpanels indicates..
                    IsShowSubPanelIndicates = subpanels.Count > 1;
                }
                else if (forceShowFirstPanelInGroup)
                {
                    AlsarenWindow currentWindow = subPanelsContainer.RenderedWindow;
                    AlsarenWindow firstSubpanel = subpanels[0];
                    // Example: the group is [p1, p2] and p2 is rendered. A forced refresh sets
                    // CurrentSubPanel to p1. The assignment is skipped only when p1 is both
                    // rendered and current.
                    if (!(ReferenceEquals(firstSubpanel, currentWindow) && ReferenceEquals(CurrentSubPanel, firstSubpanel)))
                    {
                        CurrentSubPanel = firstSubpanel;
                    }
                }
            }
            else
            {
                // Reached when the panel is inactive, State is null or State is Hidden.
                Logger.WriteLineVerbose("Render window no need changed!");
            }
        }

        /// <summary>
        /// Ignored while inactive. A rendered window outside the current SubPanels list leaves
        /// CurrentSubPanel unchanged.
        /// </summary>
        private void OnRenderWindowChanged(object sender, EventArgs e)
        {
            if (!IsActive)
            {
                return;
            }

            AlsarenWindow subpanel = subPanelsContainer.RenderedWindow;
            if (SubPanels != null && SubPanels.Contains(subpanel))
            {
                CurrentSubPanel = subPanelsContainer.RenderedWindow;
            }

            Logger.WriteLineVerbose("Render window changed to {0}", State);
        }

        /// <summary>
        /// Returns Hidden when nothing is rendered. A rendered window missing from the map makes
        /// TryGetValue output null, which never equals a valid State, so the group is reloaded.
        /// </summary>
        private BaseState ParseRenderedWindowState()
        {
            BaseState desiredState = ModePanelStates.Hidden;
            AlsarenWindow desiredRenderedWindow = subPanelsContainer.RenderedWindow;
            if (desiredRenderedWindow != null)
            {
                _subPanelStateMap.TryGetValue(desiredRenderedWindow, out desiredState);
            }

            return desiredState;
        }

        #endregion Methods

        #region Callbacks

        /// <summary>
        /// NormalView is updated at once from the selected panel's PanelMode. The container's
        /// render window and CurrentSubPanel change only in the animation's completion callback.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                if (listBox.SelectedItem != null)
                {
                    AlsarenWindow currentSubPanel = listBox.SelectedItem as AlsarenWindow;
                    ModeViewModelBase viewModel = listBox.DataContext as ModeViewModelBase;
                    if (viewModel != null && currentSubPanel != null)
                    {
                        viewModel.NormalView = currentSubPanel.PanelMode;
                    }
                    IAnimationSupport animation = ServiceManager.Instance.GetService<IAnimationSupport>();
                    animation.ShowPanelAnimation(subPanelsContainer, currentSubPanel,
                        () =>
                        {
                            subPanelsContainer.SetRenderWindowManually(currentSubPanel);
                            CurrentSubPanel = currentSubPanel;
                        }
                    );
                }
            }
        }

        #endregion Callbacks
    }
}
