/*
 * Declares enums for log target, profiler kind, resource definition priority and operating system
 * platform.
 */
using System;
using System.Reflection;

namespace Alsaren.Infrastructure
{
    /// <summary>
    /// 日志类型
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum LogType
    {
        Both = 0,
        DotNet = 1,
        Native = 2,
    }

    /// <summary>
    /// Flags lets values combine: Performance | Memory gives 3, and AuditTrial is 0, meaning no bit
    /// set.
    /// </summary>
    [Flags]
    public enum ProfilerEnum
    {
        AuditTrial = 0,
        Performance = 1,
        Memory = 2,
    }

    /// <summary>
    /// 资源定义的优先级
    /// </summary>
    public enum ResourceDefPriorityEnum
    {
        /// <summary>
        /// Levels rise from Root 0 to UserDefined 60; Notset is -1, below every level.
        /// </summary>
        Notset = -1,
        Root = 0,
        FactoryDefault = 40,
        PackageDefault = 45,
        OemDefault = 50,
        UserDefined = 60,
    }

    public enum AlsarenOsPlatform
    {
        Windows = 0,
        Android = 1,
        Linux = 2,
        MacOS = 3,
        iOS = 4,
    }
}
