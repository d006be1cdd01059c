/*
 * Maps touch-panel view models to tab items and forms a chain of generators for anything it does
 * not recognize. GenerateTab tests the panel against a fixed series of view model types. The first
 * match yields a new AlsarenTabItem whose content is a freshly built panel control and whose
 * DataContext is the view model itself. Unmatched panels go to SubGenerator, which
 * RegisterGenerator fills so that later registrations sit further down the chain. A null result
 * means nothing in the chain produced a tab.
 */
using Alsaren.Presentation.Controls.Primitives;
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.MMode;

using Alsaren.Modules.SimpleUIModule.View.V2;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.BMode;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.CFPDIMode;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.PWCWMode;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.TraceMode;
using Alsaren.Modules.TouchPanelModule.TraceMode;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.PreDoppler;
using Alsaren.Presentation.ViewModels.TouchPanel.PreDoppler;
using Alsaren.Modules.TouchPanelModule.PView;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.PView;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI.CBISync;
using Alsaren.Presentation.Shell.TouchPanelModule.Simple.CBIMode;
using CBIPanelCommon = Alsaren.Presentation.Shell.TouchPanelModule.Simple.CBIMode.CBIPanelCommon;
using Alsaren.Presentation.Shell.TouchPanelModule.CBIMode.CBISyncMode;
using Alsaren.Modules.CBI.View;
using Alsaren.Modules.RFExport.ViewModels;
using Alsaren.Presentation.Shell.TouchPanelModule.RfExport;
using Alsaren.Modules.TouchPanelModule.Tutorials;
using Alsaren.Presentation.Shell.TouchPanelModule.Tutorials;
using Alsaren.Presentation.Shell.TouchPanelModule.CBIMode;
using Alsaren.Presentation.ViewModels.TouchPanel.CBI.TherapyI;
using Alsaren.Presentation.ViewModels.TouchPanel.Zoom;
using Alsaren.Presentation.Shell.TouchPanelModule.Zoom;
namespace Alsaren.Presentation.Shell.TouchPanelModule.Simple
{
    public class SimpleTabGenerator : ITabGenerator
    {
        /// <summary>
        /// Next generator in the chain; it is set only through RegisterGenerator and stays null
        /// until the first registration.
        /// </summary>
        public ITabGenerator SubGenerator
        {
            get;
            private set;
        }

        /// <summary>
        /// A null panel fails every is check and falls through to the chain. If one of these types
        /// derives from another, the earlier check wins, so the order of the tests matters.
        /// </summary>
        public AlsarenTabItem GenerateTab(IPanel panel)
        {
            // The four SimpleUI view models leave IgnoreFalse at the AlsarenTabItem default, while
            // every later branch sets it to false explicitly.
            if (panel is SimpleUITissueViewModel)
                return new AlsarenTabItem
                {
                    Content = new BPanelCommon(),
                    DataContext = panel
                };

            if (panel is SimpleUIFlowViewModel)
                return new AlsarenTabItem
                {
                    Content = new CFPDIPanelCommon(),
                    DataContext = panel
                };

            if (panel is SimpleUIDopplerViewModel)
                return new AlsarenTabItem
                {
                    Content = new PWCWPanelCommon(),
                    DataContext = panel
                };

            if (panel is SimpleUIMModeViewModel)
                return new AlsarenTabItem
                {
                    Content = new MPanelCommon(),
                    DataContext = panel
                };

            if (panel is TraceViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new ECGPanelCommon(),
                    DataContext = panel
                };

            // Written with its full namespace, so this check targets the CBISync view model type
            // from ViewModels.TouchPanel.CBI.CBISync.
            if (panel is Alsaren.Presentation.ViewModels.TouchPanel.CBI.CBISync.CBISyncViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new CBISyncPanelCommon(),
                    DataContext = panel
                };

            if (panel is CBIViewModel)
                return new AlsarenTabItem
                {                    
                    IgnoreFalse = false,
                    Content = new CBIPanelCommon(),
                    DataContext = panel
                };

            if (panel is PreDopplerViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new PreDopplerCommon(),
                    DataContext = panel
                };

            if (panel is PViewViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new PViewPanelCommon(),
                    DataContext = panel
                };

            if (panel is RfExportViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new RfExportPanelCommon(),
                    DataContext = panel
                };

            if (panel is TutorialsViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new TutorialsPanelCommon(),
                    DataContext = panel
                };

            if (panel is TherapyIModeViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new TherapyIPanelCommon(),
                    DataContext = panel
                };

            if (panel is ZoomPanelViewModel)
                return new AlsarenTabItem
                {
                    IgnoreFalse = false,
                    Content = new ZoomPanelCommon(),
                    DataContext = panel
                };

            // A panel that matches none of the checks above is offered to the next generator, and
            // that generator's answer is returned as is, null included.
            if (SubGenerator != null)
                return SubGenerator.GenerateTab(panel);

            // Reached only when no type matched and no generator has been registered.
            return null;
        }

        /// <summary>
        /// Appends to the end of the chain. For example, registering A and then B sets SubGenerator
        /// to A and then calls A.RegisterGenerator(B), so B is consulted only after this generator
        /// and A. A duplicate registration is passed down like any other.
        /// </summary>
        public void RegisterGenerator(ITabGenerator generator)
        {
            if (SubGenerator == null)
            {
                SubGenerator = generator;
            }
            else
            {
                SubGenerator.RegisterGenerator(generator);
            }
        }
    }
}
