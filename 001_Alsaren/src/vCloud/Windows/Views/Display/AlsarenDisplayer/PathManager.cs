/*
 * Gives IPathManager the factory-default directory by combining ServiceManager.RootPath with the
 * relative path configured under the PathManager resource key. The full path is cached after the
 * first successful lookup.
 */
using System;
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Mode.Interfaces.ProbeAndApplications;
using ResMgr = Alsaren.Infrastructure.ResourceManager;

namespace vCloud.Windows.Views.Display.AlsarenDisplayer
{
    public class PathManager : IPathManager
    {
        private string _factoryFullPath;

        public string FactoryDefaultPath
        {
            get
            {
                if (null == _factoryFullPath)
                {
                    string path = Path.GetFullPath(Path.Combine(ServiceManager.RootPath,
                        ResMgr.GetValue<string>(nameof(PathManager), "FactoryDefault", string.Empty)));
                    // A missing directory throws on every read, since nothing is cached until this
                    // check passes.
                    if (!Directory.Exists(path))
                    {
                        throw new ArgumentException(string.Format("Path {0} not exists", path));
                    }

                    _factoryFullPath = path;
                }

                return _factoryFullPath;
            }
        }
    }
}
