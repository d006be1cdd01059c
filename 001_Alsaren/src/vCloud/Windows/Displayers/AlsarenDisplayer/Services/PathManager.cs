/*
 * Resolves the factory default folder once, combining the application root with the relative path
 * in the FactoryDefault setting of the PathManager section and making the result absolute.
 */
using System.IO;
using Alsaren.Infrastructure;
using Alsaren.Mode.Interfaces.ProbeAndApplications;

namespace vCloud.Windows.Displayers.AlsarenDisplayer.Services
{
    public class PathManager : IPathManager
    {
        private string _factoryFullPath;

        public string FactoryDefaultPath
        {
            get
            {
                if (_factoryFullPath == null)
                {
                    // The result is cached only after the folder is found, so a missing folder
                    // throws ArgumentException on every read. An empty setting resolves to the
                    // root itself.
                    var mfh = Path.GetFullPath(Path.Combine(ServiceManager.RootPath, ResourceManager.GetValue("PathManager", "FactoryDefault", string.Empty)));
                    if (!Directory.Exists(mfh))
                    {
                        throw new System.ArgumentException(string.Format("Path {0} not exists", mfh));
                    }
                    _factoryFullPath = mfh;
                }
                return _factoryFullPath;
            }
        }
    }
}
