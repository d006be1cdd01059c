/*
 * An empty abstract WPF UserControl base type that adds no members of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Modules.CommentModule.View
{
    public abstract class AnnotationOnImage : UserControl
    {
        protected AnnotationOnImage()
        {
        }
    }
}
