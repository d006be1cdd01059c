using System;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Services.ServiceManagerImpl;
using Alsaren.Tests.Foundation;

namespace Alsaren.Tests.Models
{
    /// <summary>
    /// The workstation as installed (ShippedStart) for one test, its settings read the way the start reads them: the
    /// program's folder Root beside the copy of etc\, the shipped etc\Setup read by the program's ResourceManagerImpl,
    /// the service registry the start installs. Set changes one setting as a product file's value does.
    /// </summary>
    internal sealed class ModelSettings : IDisposable
    {
        private readonly ShippedStart _shipped = new ShippedStart();

        public ModelSettings()
        {
            ServiceManager.AssignRootPath(Root);
            ResourceManager.Initialize(new ResourceManagerImpl(Root));
            ServiceManager.SetServiceManager(Services);
        }

        /// <summary>
        /// The service registry the start installs.
        /// </summary>
        public ServiceManagerImpl Services { get; } = new ServiceManagerImpl();

        public string Root => _shipped.Bin;

        public string Write(string relativePath, string text)
        {
            var path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public ModelSettings Set(string section, string key, string value)
        {
            ResourceManager.UpdateDefaultValue(section, key, value);
            return this;
        }

        public void Dispose()
        {
            _shipped.Dispose();
        }
    }
}
