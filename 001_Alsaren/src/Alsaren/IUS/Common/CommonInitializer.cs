using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Transfer;

namespace Alsaren.IUS.Common
{
    public class CommonInitializer
    {
        /// <summary>
        /// Sets the shared parameters before SystemInitializer runs, so that step can use them, and
        /// hands the log engine to Logger. A null logEngine falls back to DefaultLogEngine.
        /// </summary>
        public static void Initialize(string dataFolder, LogEngine logEngine = null)
        {
            CommonParameters.DataFolder = dataFolder;
            CommonParameters.LogEngine = logEngine != null ? logEngine : new DefaultLogEngine();
            Logger.RegisterEngine(CommonParameters.LogEngine);

            SystemInitializer.Initialize();
        }
    }
}
