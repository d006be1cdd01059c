/*
 * Touch-key window that turns a TouchPanelViewModels data context into mode tabs, one per panel.
 * It uses a tab generator chosen once at construction: SimpleTabGenerator in simple UI mode,
 * TabGenerator otherwise. Generators registered later are chained behind it. They only affect tabs
 * built on later data context changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Alsaren.Modules.SimpleUIModule.View;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule.BMode;
using Alsaren.Presentation.Shell.TouchPanelModule.CBIMode;
using Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode;
using Alsaren.Presentation.Shell.TouchPanelModule.CFPDIMode;
using Alsaren.Presentation.Shell.TouchPanelModule.MMode;
using Alsaren.Presentation.Shell.TouchPanelModule.PWCWMode;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.CommonPanel;

namespace Alsaren.Presentation.Shell.TouchPanelModule {
    /// <summary>
    ///     TouchKeysPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TouchKeysPanel : AlsarenWindow, ITouchKeysPanel {
        private readonly ITabGenerator _tabGenerator;
        private readonly UniversalCommandPanel _universalCommandPanel;

        public TouchKeysPanel() {
            InitializeComponent();

            if (SimpleUiHelper.IsSimpleUi) {
                _tabGenerator = new SimpleTabGenerator();
            } else {
                _tabGenerator = new TabGenerator();
            }
            Visibility visibility;
            try
            {
                // A missing resource makes TryFindResource return null, and unboxing null to
                // Visibility throws. The catch therefore treats an absent or non-Visibility
                // resource as Visible.
                visibility = (Visibility)TryFindResource("ModePanel.UniversalCommnad.Visibility");
            }
            catch (Exception)
            {
                visibility = Visibility.Visible;
            }
           

            // Only in this case is the universal command panel created, added to elementRoot and
            // set as the slide panel; otherwise the field stays null.
            if (visibility != Visibility.Visible) {
                _universalCommandPanel = new UniversalCommandPanel();
                universalIndicator.Visibility = Visibility;
                elementRoot.Children.Add(_universalCommandPanel);
                SetSlidePanel(_universalCommandPanel);
            }
            DataContextChanged += OnDataContextChanged;
        }

        #region override

        /// <summary>
        ///     为ModelPanel依次创建相应面板
        /// </summary>
        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var viewModel = e.NewValue as TouchPanelViewModels;
            if (viewModel != null) {
                foreach (var panel in viewModel.Panels) {
                    var tab = _tabGenerator.GenerateTab(panel);
                    // A null tab means no generator in the chain handled this panel, so the panel
                    // is skipped. Added tabs keep the order of viewModel.Panels.
                    if (tab != null) {
                        modePanel.Items.Add(tab);
                    }
                }
            }
        }

        #endregion override

        #region public method

        /// <summary>
        ///     Tab界面生成器
        /// </summary>
        /// <param name="tabGenerator"></param>
        public void RegisterTabGenerator(ITabGenerator tabGenerator) {
            // Forwards to the built-in generator's chain, so registered generators only see panels
            // that generator does not match.
            _tabGenerator.RegisterGenerator(tabGenerator);
        }

        /// <summary>
        /// The interface entry point takes an object. An argument that is not an ITabGenerator
        /// throws InvalidCastException here.
        /// </summary>
        void ITouchKeysPanel.RegisterTabGenerator(object tabGenerator) {
            RegisterTabGenerator((ITabGenerator)tabGenerator);
        }

        private void OnShowUniversalPanelButtonClicked(object sender, RoutedEventArgs e) {
            if (_universalCommandPanel != null) {
                // The panel is first slid in with the standard action and then pinned, both times
                // with an undefined position and zero offset.
                _universalCommandPanel.OnSlideIn(new SlideEventArgs(
                    SlideInPosition.Undefined,0f,SlideAction.StandardIn
                    ));
                _universalCommandPanel.OnSlideIn(new SlideEventArgs(
                    SlideInPosition.Undefined, 0f, SlideAction.Pinned
                    ));
            }
        }

        #endregion public method
    }
}
