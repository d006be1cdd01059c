/*
 * A bindable pair of a text and an editing flag. Both setters compare against the stored value
 * first, so assigning an equal value raises no PropertyChanged. Strings compare by value, so an
 * equal but distinct string instance is ignored too.
 */
using Alsaren.Infrastructure.ViewModels;

namespace Alsaren.Modules.CommentModule.View
{
    public class PresetAnnotation : NotificationObject
    {
        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged(() => Text);
                }
            }

        }

        private bool _inEditing;

        public bool InEditing
        {
            get { return _inEditing; }
            set
            {
                if (_inEditing != value)
                {
                    _inEditing = value;
                    RaisePropertyChanged(() => InEditing);
                }
            }
        }
    }
}
