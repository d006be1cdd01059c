/*
 * Gives a list of interactivity behaviors a non-generic type that XAML markup can create and fill.
 */
using System.Collections.Generic;
using System.Windows.Interactivity;

namespace Alsaren.Presentation.Controls.Commons
{
    public class Behaviors : List<Behavior>
    {

    }
}
