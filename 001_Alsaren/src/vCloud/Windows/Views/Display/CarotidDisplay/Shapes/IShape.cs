/*
 * Shape contract made of an annotation text and a sequence of WPF points.
 */
using System.Collections.Generic;
using System.Windows;

namespace vCloud.Windows.Views.Display.CarotidDisplay.Shapes
{
    public interface IShape
    {
        string Annotation { get; }

        IEnumerable<Point> Points { get; }
    }
}
