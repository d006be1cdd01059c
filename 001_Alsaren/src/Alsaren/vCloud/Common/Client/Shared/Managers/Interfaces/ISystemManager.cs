using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.ConfigModel.Parameters;

namespace Alsaren.vCloud.Common.Client.Shared.Managers.Interfaces
{
    /// <summary>
    /// User settings and the server endpoint bound to the signed-in account; loaded before the main
    /// page is shown.
    /// </summary>
    public interface ISystemManager : IClientManager, ILoadDataBeforeShowMainPageManager
    {
        /// <summary>
        /// 当用户设置数据下发完成时触发
        /// </summary>
        event EventHandler AccountSettingLoaded;

        /// <summary>
        /// 用户参数
        /// </summary>
        IReadOnlyList<IParameter> Parameters { get; }

        /// <summary>
        /// 当前登录账户绑定的服务器地址
        /// </summary>
        string ServerAddress { get; }

        /// <summary>
        /// 当前登录账户绑定的服务器端口
        /// </summary>
        int Port { get; }

        /// <summary>
        /// 通过参数名获取参数信息
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        T GetParameter<T>(string name) where T : class, IParameter;

        /// <summary>
        /// 通过参数名获取参数值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        T GetValue<T>(string name, T defaultValue = default(T));

        /// <summary>
        /// 保存参数
        /// </summary>
        void SaveUserSetting();

        /// <summary>
        /// 临时保存Common参数的修改
        /// </summary>
        void SaveUserCommonSetting();
    }
}
