/*
 * Base class for tutorial sources. Each instance starts with a RootCategory named "Root".
 * Subclasses supply the provider name, the manage flag, and reload, uninstall and upgrade logic.
 * Uninstall and upgrade report success through out parameters. GetPresets is a shared helper that
 * reads the preset names from a Presets.ini file in a tutorial directory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ParamMetas;
using Alsaren.Models.SpecificImpl.Tutorials.Entities;

namespace Alsaren.Models.SpecificImpl.Tutorials
{
    public abstract class TutorialsDataProvider
    {
        public TutorialsCategory RootCategory { get; private set; }

        protected TutorialsDataProvider()
        {
            this.RootCategory = new TutorialsCategory() { Name = "Root" };
        }

        public abstract string ProviderName { get; }
        public abstract bool CanManage { get; }

        public abstract void Reload();


        public abstract void Uninstall(List<TutorialsProcedure> procedures, out bool successful);
        public abstract void Upgrade(AlsarenDirectoryInfo mediaUpgradeDirectory, System.Func<bool> userConfimCallback, out bool successful, out int upgradeCount);


        protected List<string> GetPresets(AlsarenDirectoryInfo directory)
        {
            // Searches only the top level of the directory and takes the first match.
            AlsarenFileInfo presetFile = directory.GetFiles("Presets.ini", SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (presetFile == null)
            {
                // A missing file is logged and gives an empty list, never null.
                Logger.WriteLineError("Tutorial PresetFile Not Exist In {0}", directory.FullName);
                return new List<string>();
            }
            else
            {
                List<ParamDefaultValueSection> sections = null;
                // The stream is closed as soon as the sections are loaded.
                using (Stream iniStream = presetFile.OpenRead())
                {
                    sections = new ParameterMetaLoader().LoadDefaultValues(iniStream, true);
                }

                // Only the first section is read; if the file has no sections, the error is logged
                // and an empty list is returned.
                var firstSection = sections.FirstOrDefault();
                if (firstSection == null)
                {
                    Logger.WriteLineError("Tutorial Preset File Parse Error: {0}", presetFile.FullName);
                    return new List<string>();
                }
                else
                {
                    // First throws InvalidOperationException when the first section has no
                    // "Presets" key.
                    var presetsString = firstSection.Parameters.First(pair => pair.Key == "Presets").Value;

                    // Splits on commas, trims each entry and drops empty ones: "A, B ,,C" gives A,
                    // B and C.
                    return presetsString.Split(',').Select(str => str.Trim()).Where(str => str != "").ToList();
                }
            }

        }
    }
}
