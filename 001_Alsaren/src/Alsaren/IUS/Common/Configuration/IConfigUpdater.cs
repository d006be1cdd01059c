using System.Collections.Generic;
using System.IO;

namespace Alsaren.IUS.Common.Configuration
{
    /// <summary>
    /// 配置文件更新
    /// </summary>
    public interface IConfigUpdater
    {
        /// <summary>
        /// 设置参数
        /// </summary>
        void SetValue<T>(string section, string key, T value);

        /// <summary>
        /// 保存到文件
        /// </summary>
        void Save(Stream stream);

        /// <summary>
        /// 仅保存特定参数段配置到文件
        /// </summary>
        void Save(Stream stream, IEnumerable<ConfigSection> sections);
    }
}
