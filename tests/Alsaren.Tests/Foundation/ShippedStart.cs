using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.ProbeAndApplications;
using Alsaren.Presentation.Shell.Startup;

namespace Alsaren.Tests.Foundation
{
    /// <summary>
    /// The workstation as installed: a copy of the shipped etc\ (copied beside the tests' output) under a new root,
    /// the program in root\bin, the user's folder root\Userdefined (AppSetting.ini's PathManager points there), in a
    /// named culture (the system settings set its date format). Start runs the workstation's start on it.
    /// </summary>
    internal sealed class ShippedStart : IDisposable
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
        private readonly CultureInfo _uiCulture = Thread.CurrentThread.CurrentUICulture;

        public ShippedStart()
        {
            FoundationSetup.Run();
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            var etc = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "etc");
            foreach (var file in Directory.GetFiles(etc, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(Root, "etc", file.Substring(etc.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            var settings = Path.Combine(Root, "etc", "Setup", "AppSetting.ini");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("[PathManager]", "[PathManager]\nUserdefinedFolder = ..\\Userdefined"));
            Directory.CreateDirectory(Bin);
            // The probes and applications are read once a process: this root's.
            ProbeApplicationConfigurationManager.RegisterProbeApplicationConfigurationProvider(new DefaultProbeApplicationConfigurationProvider());
        }

        public string Root { get; } = Path.Combine(Path.GetTempPath(), "alsaren-shipped-" + Guid.NewGuid().ToString("N"));

        public string Bin => Path.Combine(Root, "bin");

        /// <summary>
        /// A shipped file's copy, by its path under etc\.
        /// </summary>
        public string Etc(string relativePath) => Path.Combine(Root, "etc", relativePath);

        /// <summary>
        /// The workstation's start; of the services App hands in (their classes hold WPF types) only those given.
        /// </summary>
        public Bootstrapper Start(params ServiceRegistration[] appServices)
        {
            var start = new Bootstrapper(Bin);
            start.Start(appServices);
            return start;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            Directory.Delete(Root, true);
        }
    }
}
