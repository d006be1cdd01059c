/*
 * A TabPanel that reports its children to the visual tree in reverse order, so earlier tabs are
 * drawn above later ones.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Alsaren.Presentation.Controls.Primitives
{
    public class ReverseZIndexTabPanel : TabPanel
    {
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= Children.Count)
            {
                throw new System.Exception("Invalid Child index: " + index);
            }

            var zIndex = GetZIndex(index);

            return Children[zIndex];
        }

        private int GetZIndex(int index)
        {
            // With 4 children, visual index 0 maps to child 3 and index 3 maps to child 0.
            return Children.Count - 1 - index;
        }
    }
}
