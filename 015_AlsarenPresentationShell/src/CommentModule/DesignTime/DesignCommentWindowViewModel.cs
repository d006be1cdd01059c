/*
 * Design-time comment window view model with a 100×100 size and two preset annotations whose texts
 * are test1 and test2.
 */
using Alsaren.Modules.CommentModule.View;
using System.Windows;
using Alsaren.Infrastructure.Commands;

namespace Alsaren.Presentation.Shell.CommentModule.DesignTime
{
    public class DesignCommentWindowViewModel : CommentWindowViewModel
    {
        public DesignCommentWindowViewModel()
            : base(new Size(100, 100))
        {
            Comments.Add(new PresetAnnotation() {Text="test1"});
            Comments.Add(new PresetAnnotation() { Text = "test2" });
        }
    }
}
