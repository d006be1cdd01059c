using Alsaren.DataManager.Infrastructure;
using Alsaren.DataTypes;

namespace Alsaren.Infrastructure.Collections
{
    /// <summary>
    /// Identifies a record parameter by its RecordParams name.
    /// </summary>
    public interface IRecordParam
    {
        RecordParams Name { get; }
    }


    /// <summary>
    /// 带名称的接口
    /// </summary>
    public interface INamedObject<out T>
    {
        /// <summary>
        /// Name serves as the key in named lists and dictionaries.
        /// </summary>
        T Name { get; }
    }

    /// <summary>
    /// 值改变触发的事件
    /// </summary>
    public enum ValueChangedAction
    {
        // 增加
        Added,

        // 移除
        Removed,

        // 替换 
        Replaced,

        // Written for the build: the names the measure views (016) give these changes; a Set brings
        // a key that was not there yet, as Added does.
        Set = Added,
        Add = Added,
        Remove = Removed,
        Replace = Replaced,
        Modify = Replaced,
    }
}
