/*
 * Saves application parameters, resolves the preset file name for a probe, category and
 * application, and merges selected application ids from a source file into a current file, in
 * professional or simple form.
 */
using System.Collections.Generic;
using Alsaren.Models.Base;

namespace Alsaren.Mode.Interfaces.ProbeAndApplications
{
    public interface IParametersService
    {
        void SaveApplicationParameters(ParamsApplicationContext applicationContext);

        string GetPresetFileName(IProbe probe, string categoryName, string applicationId, bool considerDR);

        void MergeImportProfessionalProbeApp(string currentFilePath, string sourceFilePath, IList<string> selectedAppIds);

        void MergeImportSimpleProbeApp(string currentFilePath, string sourceFilePath, IList<string> selectedAppIds);
    }
}
