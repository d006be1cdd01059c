/*
 * Exposes two read-only WPF FrameworkElements, WorkSheet and OBGraph.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Models.Base
{
    public interface IWorkSheetOBMirrorContainer
    {
        FrameworkElement WorkSheet { get; }

        FrameworkElement OBGraph { get; }
    }
    
}
