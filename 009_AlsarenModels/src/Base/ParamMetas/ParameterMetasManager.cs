/*
 * Hands out one ParameterMetas per mode, each rooted at a lower-cased mode folder under the root
 * path, creating it on first request and caching it. The constructor preloads the Common, Tissue,
 * Flow and Doppler modes with no probe, so their shared layers are read at startup and a missing
 * folder for any of them fails construction. Mode-meta initialization is announced through an
 * event raised by OnModeMetaInitialized.
 */
using System.Collections.Generic;
using System.IO;

using Alsaren.Infrastructure;
using Alsaren.Models.Base;
using Alsaren.Models.Base.Modes;

namespace Alsaren.Models.Base.ParamMetas
{
    public class ParameterMetasManager : IParameterMetasManager
    {
        private readonly string _rootPath;
        private Dictionary<MetaModeEnum, ParameterMetas> _map = new Dictionary<MetaModeEnum, ParameterMetas>();

        public ParameterMetasManager(string rootPath)
        {
            _rootPath = rootPath;

            Logger.WriteLineInfo("ParameterMetasManager pre initialize metas");
            // The cast holds because the indexer only stores ParameterMetas instances.
            var common = (ParameterMetas)this[MetaModeEnum.Common];
            common.Reload(MetaModeEnum.Common, null);

            var tissue = (ParameterMetas)this[MetaModeEnum.Tissue];
            tissue.Reload(MetaModeEnum.Tissue, null);

            var flow = (ParameterMetas)this[MetaModeEnum.Flow];
            flow.Reload(MetaModeEnum.Flow, null);

            var doppler = (ParameterMetas)this[MetaModeEnum.Doppler];
            doppler.Reload(MetaModeEnum.Doppler, null);
            Logger.WriteLineInfo("ParameterMetasManager initialize metas done");
        }

        public string RootPath { get { return _rootPath; } }

        public IParameterMetas this[MetaModeEnum key]
        {
            get
            {
                ParameterMetas metas;
                if (!_map.TryGetValue(key, out metas))
                {
                    // Example: key Tissue looks in root/tissue. A missing folder throws
                    // FileNotFoundException and nothing is cached, so a later request checks
                    // again.
                    var path = Path.Combine(_rootPath, key.ToString().ToLower());
                    if (AlsarenDirectory.Exists(path))
                    {
                        metas = new ParameterMetas(path);
                        _map[key] = metas;
                    }
                    else
                    {
                        throw new FileNotFoundException("Mode parameters file not exist.");
                    }
                }

                return metas;
            }
        }

        public event System.EventHandler<IMode> ModeMetaInitialized;
        public void OnModeMetaInitialized(IMode mode)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var temp = ModeMetaInitialized;
            if (temp != null)
            {
                temp(this, mode);
            }
        }
    }
}
