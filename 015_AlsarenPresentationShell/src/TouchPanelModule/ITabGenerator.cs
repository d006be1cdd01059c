/*
 * Contract for building an AlsarenTabItem from an IPanel, with registration and exposure of a
 * nested generator of the same type.
 */
using Alsaren.Modules.TouchPanelModule;
using Alsaren.Presentation.Controls.Primitives;

namespace Alsaren.Presentation.Shell.TouchPanelModule
{
    public interface ITabGenerator
    {
        AlsarenTabItem GenerateTab(IPanel panel);

        void RegisterGenerator(ITabGenerator generator);

        ITabGenerator SubGenerator { get; }
    }
}
