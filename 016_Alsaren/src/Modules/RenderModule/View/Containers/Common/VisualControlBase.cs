/*
 * An abstract UserControl exposing an ItemsControl that only derived classes can set.
 */
#region Using Directive

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Alsaren.Modules.RenderModule.View.Containers.Common
{
    public abstract class VisualControlBase : UserControl
    {
        public ItemsControl VisualAreasContainer { get; protected set; }
    }
}
