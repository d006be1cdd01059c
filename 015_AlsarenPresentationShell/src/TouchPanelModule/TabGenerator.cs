/*
 * Maps each touch-panel mode view model to a new tab item whose content is the matching panel view
 * and whose DataContext is the view model itself. Type checks run in a fixed order and the first
 * match wins. A panel that no branch matches is passed down a chain of registered sub-generators,
 * and null comes back when nothing in the chain produces a tab. The touch keys panel treats that
 * null as "no tab" and skips the panel.
 */
using System.Windows;
using Alsaren.Modules.CBI.View;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Modules.TouchPanelModule.ModeViewModels;
using Alsaren.Modules.TouchPanelModule.PView;
using Alsaren.Modules.RFExport.ViewModels;
using Alsaren.Modules.TouchPanelModule.TraceMode;
using Alsaren.Modules.TouchPanelModule.Tutorials;
using Alsaren.Presentation.Controls.Commons;
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Presentation.Shell.TouchPanelModule.BMode;
using Alsaren.Presentation.Shell.TouchPanelModule.CBIMode;
using Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode;
using Alsaren.Presentation.Shell.TouchPanelModule.CFPDIMode;
using Alsaren.Presentation.Shell.TouchPanelModule.MMode;
using Alsaren.Presentation.Shell.TouchPanelModule.PreDoppler;
using Alsaren.Presentation.Shell.TouchPanelModule.PView;
using Alsaren.Presentation.Shell.TouchPanelModule.TraceMode;
using Alsaren.Presentation.Shell.TouchPanelModule.Zoom;
using Alsaren.Presentation.Shell.TouchPanelModule.PWCWMode;
using Alsaren.Presentation.Shell.TouchPanelModule.RfExport;
using Alsaren.Presentation.Shell.TouchPanelModule.Tutorials;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI.CBISync;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI.TherapyI;
using Alsaren.Presentation.ViewModels.TouchPanel.ModeViewModels.Providers;
using Alsaren.Presentation.ViewModels.TouchPanel.PreDoppler;
using Alsaren.Presentation.ViewModels.TouchPanel.Zoom;

///属模式类型(事实优先原则)：（而且是按引用传递的，GenerateTab方法不能view有本质的改动，本质是改view的一些属性或更改datacontext）
///TissueViewModel 无状态创建                            => BPanelCommon              按panel类型区分(与mode无关)                                        instanceinstance
///CBISyncViewModel：状态同CBIViewModel区分                => CBISyncPanelCommon
///TherapyIModeViewModel：状态同CBIViewModel区分           => TherapyIPanelCommon
///FlowViewModel 无状态创建                               => CFPDIPanelCommon
///DopplerViewModel 无状态创建                            => PWCWPanelCommon
///MModeViewModel 无状态创建                              => MPanelCommon
///PWVViewModel 恢复panel.PanelMode状态                   => MPanelCommon
///TraceViewModel：状态同TissueViewModel区分,一定是freeze   => ECGPanelCommon
///CBIViewModel：状态：live                                => CBIPanelCommon       按panel.PanelMode状态区分                                                      instance
///PreDopplerViewModel 无状态创建                          => PreDopplerPanelCommon
///PViewViewModel 无状态创建                               => PViewPanelCommon
///
///ZoomPanelViewModel 无状态创建                           => ZoomPanelCommon (Overlayer)
namespace Alsaren.Presentation.Shell.TouchPanelModule {
    /// <summary>
    ///     ModePanelCommon GeneratorModels(增加新panel展开界面模式在此添加)
    /// </summary>
    public class TabGenerator:ITabGenerator {
        #region Implementation of ITabGenerator

        /// <summary>
        /// Next generator in the chain, set only through RegisterGenerator and null until the first
        /// registration.
        /// </summary>
        public ITabGenerator SubGenerator {
            get;
            private set;
        }

        /// <summary>
        ///     创建整个 TouchPanel
        /// </summary>
        /// <param name="panel">
        ///     Panel
        /// </param>
        /// <returns>
        ///     生成界面如果为null表示自动创建
        /// </returns>
        public virtual AlsarenTabItem GenerateTab(IPanel panel) {
            
            // CBIViewModel and CBISyncViewModel are excluded so they fall through to their own
            // branches below; any other TissueViewModel gets BPanelCommon.
            if (panel is TissueViewModel && !(panel is CBIViewModel) && !(panel is CBISyncViewModel)) {
                // Each call creates a new tab item and a new view, so calling twice for one panel
                // gives two independent tabs bound to the same view model.
                return new AlsarenTabItem {
                    Content = new BPanelCommon(),
                    DataContext = panel
                };
            }
            // This branch and most later ones set IgnoreFalse to false explicitly. The
            // BPanelCommon, CFPDIPanelCommon, PWCWPanelCommon and MPanelCommon branches leave it
            // at the tab item's default.
            if (panel is CBISyncViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new CBISyncPanelCommon(),
                    DataContext = panel
                };
            }
            if (panel is TherapyIModeViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new TherapyIPanelCommon(),
                    DataContext = panel
                };
            }
            if (panel is FlowViewModel) {
                return new AlsarenTabItem {
                    Content = new CFPDIPanelCommon(),
                    DataContext = panel
                };
            }
            if (panel is DopplerViewModel) {
                return new AlsarenTabItem {
                    Content = new PWCWPanelCommon(),
                    DataContext = panel
                };
            }
            // MModeViewModel and PWVViewModel both get an MPanelCommon, but each call still builds
            // a fresh view.
            if (panel is MModeViewModel) {
                return new AlsarenTabItem {
                    Content = new MPanelCommon(),
                    DataContext = panel
                };
            }
            if (panel is PWVViewModel) {
                return new AlsarenTabItem {
                    Content = new MPanelCommon(),
                    DataContext = panel
                };
            }
            // Because the first match wins, a trace panel that also matched an earlier type would
            // get that earlier view instead of ECGPanelCommon.
            if (panel is TraceViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new ECGPanelCommon(),
                    DataContext = panel
                };
            }
            // Reached only because the first branch excludes CBIViewModel. Dropping that exclusion
            // would send a CBI panel that is also a TissueViewModel to BPanelCommon.
            if (panel is CBIViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new CBIPanelCommon(),
                    DataContext = panel
                };
            }
            if (panel is PreDopplerViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new PreDopplerPanelCommon(),
                    DataContext = panel
                };
            }
            if (panel is PViewViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new PViewPanelCommon(),
                    DataContext = panel
                };
            }
            if (panel is RfExportViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new RfExportPanelCommon(),
                    DataContext = panel
                }; 
            }
            if (panel is TutorialsViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new TutorialsPanelCommon(),
                    DataContext = panel
                }; 
            }
            if (panel is ZoomPanelViewModel) {
                return new AlsarenTabItem {
                    IgnoreFalse = false,
                    Content = new ZoomPanelCommon(),
                    DataContext = panel
                }; 
            }
            // The built-in branches always take precedence. A registered generator only sees
            // panels none of them matched, so it cannot replace an existing mapping here.
            if (SubGenerator != null) {
                return SubGenerator.GenerateTab(panel);
            }
            // Null tells the caller that no tab should be added for this panel.
            return null;
        }

        /// <summary>
        /// Appends to the end of the chain: the first registration becomes SubGenerator, and each
        /// later one is handed to the current sub-generator's RegisterGenerator. With
        /// TabGenerator-derived A registered before B, A becomes SubGenerator and B becomes A's
        /// SubGenerator. An unmatched panel then goes to A and, if A's branches also miss, on to B.
        /// </summary>
        public void RegisterGenerator(ITabGenerator generator) {
            if (SubGenerator == null) {
                SubGenerator = generator;
            } else {
                SubGenerator.RegisterGenerator(generator);
            }
        }

        #endregion Implementation of ITabGenerator
    }
}
