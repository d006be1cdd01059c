/*
 * Gives one processing context its cine controller, layout and unit section, and active state. It
 * also computes record parameters by name, sets the display window and viewports, and reads
 * configuration values. Each config read falls back to a caller-supplied default.
 */
using System;
using System.Collections.Generic;
using Alsaren.DataManager.Data;
using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.DataManager.Infrastructure.Interfaces;

public interface IProcessManager
{
    ICineController CineController { get; }

    LayoutSections LayoutSection { get; }

    string ProcessUnitSection { get; }

    bool ReadCineLoop { get; set; }

    void Activate(bool active);

    bool IsActive { get; }

    /// <summary>
    /// 一般情况下Scanstart时间和cine的start时间相等,但有些特殊情况会手动设置scan start时间（扫描LA时）.
    /// </summary>
    double ScanStartTime { get; set; }

    /// <summary>
    /// Returned as IDisposable, so a caller can bound the transaction with a using block.
    /// </summary>
    IDisposable CreateTransaction();

    /// <summary>
    /// 通过名称查询该名称对应的参数.
    /// </summary>
    /// <param name="name">参数名称.</param>
    /// <returns>返回参数, 如果不存在返回null.</returns>
    object ComputeParameter(RecordParams name, object? placememt = null);

    void SetWindow(IntRect region);

    /// <summary>
    /// Three overloads pick the value type from the default: double, string, or a nullable double
    /// list read without a section suffix.
    /// </summary>
    double GetConfigValue(string section, string sectionSuffix, string paramName, double def);

    string GetConfigValue(string section, string sectionSuffix, string paramName, string def);

    IList<double>? GetConfigValue(string section, string paramName, IList<double>? def);

    IntRect GetViewPort(string processUnitName);
}
