/*
 * Runs PowerShell from .NET in two ways. DoPowerShell invokes one named command with optional
 * parameters and one pipeline input. RunPowerShellScript runs a script path in a newly opened
 * runspace. Both log any exception and return null, so callers must treat null as failure, not as
 * an empty result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Alsaren.IUS.Common.Log;

namespace vCloud.Windows.Utilities
{
    public class PowerShellHelper
    {
        public static Collection<PSObject> DoPowerShell(string shell, Dictionary<string, object> parameters, string input = "")
        {
            try
            {
                using (var powerShellInstance = PowerShell.Create())
                {

                    powerShellInstance.AddCommand(shell);

                    // A null or empty dictionary adds no parameters and still runs the command.
                    if (parameters?.Count > 0)
                    {
                        foreach (var item in parameters)
                        {
                            powerShellInstance.AddParameter(item.Key, item.Value);
                        }
                    }

                    // The input list holds exactly one item, so the command receives one pipeline
                    // object, an empty string when input keeps its default.
                    return powerShellInstance.Invoke(new List<string> { input });
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Do Power Shell Error:{0}", e));
            }

            return null;
        }

        public static Collection<PSObject> RunPowerShellScript(string filePath, Dictionary<string, object> parameters)
        {
            try
            {
                var runspaceConfiguration = RunspaceConfiguration.Create();
                var runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);

                runspace.Open();
                var runSpaceInvoker = new RunspaceInvoke(runspace);

                var pipeline = runspace.CreatePipeline();
                // The Command takes filePath as the command to run, and each dictionary entry
                // becomes a named parameter on it.
                var cmd = new Command(filePath);
                var cmdpara = new Collection<CommandParameter>();
                // A null dictionary throws here; the catch logs it and the method returns null.
                foreach (var item in parameters)
                {
                    var par = new CommandParameter(item.Key, item.Value);
                    cmdpara.Add(par);
                    cmd.Parameters.Add(par);
                }

                pipeline.Commands.Add(cmd);

                var results = pipeline.Invoke();

                runspace.Close();

                return results;
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Run powershell script error:{0}", e));
            }

            return null;
        }
    }
}
