using System;
using System.Windows;
using System.Windows.Controls;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary>
    /// A grid view column that AutoSizeGridViewRowPresenter sizes to its widest cell, aligning its
    /// cells as HorizontalAlignment says.
    /// </summary>
    public class AutoSizeGridViewColumn : GridViewColumn
    {
        public AutoSizeGridViewColumn()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// The cell that gave the column its width.
        /// </summary>
        public FrameworkElement MaxWidthCell { get; set; }

        public event EventHandler<RefreshWidthEventArgs> RefreshColumnWidth;

        public class RefreshWidthEventArgs : EventArgs
        {
            public FrameworkElement MaxWidthCell { get; set; }
        }
    }
}
