/*
 * Provides a RootPath and an indexer returning IParameterMetas for each MetaModeEnum value;
 * IModeMeta.LoadMeta receives this manager.
 */
using Alsaren.DataManager.Infrastructure.Records;

namespace Alsaren.Models.Base.ParamMetas
{
    public interface IParameterMetasManager
    {
        string RootPath { get;}
        IParameterMetas this[MetaModeEnum key] { get; }
    }
}
