/*
 * Read-only text of one parameter row in a title's info window: its description, value and unit,
 * all strings.
 */
using System;

namespace Alsaren.Modules.Common.ViewModels
{
    /// <summary>
    /// Title条件中的参数列显示的最基本ViewModel
    /// </summary>
    public interface IInfoWindowParameterViewModel
    {
        String Unit { get; }
        String Value { get; }
        String Description { get; }

    }
}
