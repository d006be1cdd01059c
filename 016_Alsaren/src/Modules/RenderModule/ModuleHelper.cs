// Written for the build: declared nowhere in the sources. The render module's debug switches are environment
// variables (the visual area logs its presses when "DebugVisualArea" is true); an unset or unreadable one keeps
// the default.
using System;

namespace Alsaren.Modules.RenderModule
{
    public static class ModuleHelper
    {
        public static bool GetEnvVar(string name, bool defaultValue)
        {
            bool value;
            return bool.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : defaultValue;
        }
    }
}
