/*
 * Extends ChoicesControl with OptionButtonDataContext, an untyped property that defaults to null;
 * no code in this class reads it.
 */
using System.Windows;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class OptionalChoicesControl : ChoicesControl
    {
        public static readonly DependencyProperty OptionButtonDataContextProperty =
            DependencyProperty.Register("OptionButtonDataContext", typeof(object), typeof(OptionalChoicesControl),
                new PropertyMetadata(null));

        public object OptionButtonDataContext
        {
            get { return GetValue(OptionButtonDataContextProperty); }
            set { SetValue(OptionButtonDataContextProperty, value); }
        }
    }
}
