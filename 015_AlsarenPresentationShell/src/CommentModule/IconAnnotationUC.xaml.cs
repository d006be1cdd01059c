/*
 * Code-behind for the icon annotation control; it only loads its XAML content and otherwise
 * inherits from AnnotationOnImage.
 */
namespace Alsaren.Presentation.Shell.CommentModule
{
    #region Using

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Alsaren.Modules.CommentModule.View;

    #endregion

    /// <summary>
    /// Interaction logic for IconAnnotationUC.xaml
    /// </summary>
    public partial class IconAnnotationUC : AnnotationOnImage
    {
        public IconAnnotationUC()
        {
            InitializeComponent();
        }
    }
}
