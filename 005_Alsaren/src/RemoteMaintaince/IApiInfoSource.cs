/*
 * Node in a tree of API sources: each reports its children, description, display value, value map
 * and whether it can execute, and executes with a value.
 */
using System.Collections.Generic;

namespace Alsaren.RemoteMaintaince
{
    public interface IApiInfoSource
    {
        void ExecuteApiInfo(object value);

        List<IApiInfoSource> GetChildrenApiInfoSources();

        bool GetApiInfoCanExecute();

        string GetApiInfoDescription();

        string GetApiInfoDisplayValue();

        Dictionary<string, object> GetApiInfoValuesMap();
    }
}
