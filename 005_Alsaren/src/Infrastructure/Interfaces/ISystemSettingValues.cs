using System.Collections;

namespace Alsaren.Infrastructure.Interfaces
{
    /// <summary>
    /// 提供系统设置参数，屏蔽参数在系统配置中的存储方式
    /// </summary>
    public interface ISystemSettingValues
    {
        /// <summary>
        /// 获取参数设置的值，如：语言  中文
        /// </summary>
        string GetParameterValue(string parameterName);

        /// <summary>
        /// 根据参数名获取参数值
        /// </summary>
        object GetParameter(string parameterName);

        /// <summary>
        /// 泛型方式获取参数值
        /// </summary>
        T GetParameterValue<T>(string parameterName, T defaultValue);
        

        /// <summary>
        /// 用于开机上电操作
        /// </summary>
        void G1_4PVasG1_4PVL(IEnumerable probes);
    }
}
