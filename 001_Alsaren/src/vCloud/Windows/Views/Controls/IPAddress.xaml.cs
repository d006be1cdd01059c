/*
 * Splits an IPv4-style address across four text boxes, Part1 to Part4, and moves keyboard focus
 * between them from PreviewKeyDown handlers. Right arrow at the end of a box or a period key jumps
 * to the next box, Left arrow at the start goes back, and Backspace in an empty box returns to the
 * end of the previous one. A digit typed into a box that already holds three characters moves
 * focus on and is swallowed, so digit keys never make a box longer than three characters. No value
 * is combined or checked here.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;

namespace vCloud.Windows.Views.Controls
{
    /// <summary>
    /// IPAddress.xaml 的交互逻辑
    /// </summary>
    public partial class IPAddress : UserControl
    {
        public IPAddress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Part1 has no box before it, so only the forward moves apply.
        /// </summary>
        private void Part1_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Right moves on only when the caret is already past the last character; otherwise it
            // still moves within the text.
            if (e.Key == Key.Right && Part1.CaretIndex == Part1.Text.Length)
            {
                Part2.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                Part2.Focus();
                e.Handled = true;
            }
            else
            {
                // Both top-row and numeric-pad digits count; the key is swallowed rather than
                // carried into Part2, so the user types it again there.
                if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9))
                {
                    if (Part1.Text.Length >= 3)
                    {
                        Part2.Focus();
                        e.Handled = true;
                    }
                }
            }
        }

        private void Part2_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The caret is put at the end of Part1 before focusing it so editing continues from
            // its last character; this key is not marked handled.
            if (e.Key == Key.Back && Part2.Text == "")
            {
                Part1.CaretIndex = Part1.Text.Length;
                Part1.Focus();
            }
            else if (e.Key == Key.Right && Part2.CaretIndex == Part2.Text.Length)
            {
                Part3.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left && Part2.CaretIndex == 0)
            {
                Part1.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                Part3.Focus();
                e.Handled = true;
            }
            else
            {
                if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9))
                {
                    if (Part2.Text.Length >= 3)
                    {
                        Part3.Focus();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same navigation as Part2_OnPreviewKeyDown, shifted one box along, with Part2 behind and
        /// Part4 ahead.
        /// </summary>
        private void Part3_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back && Part3.Text == "")
            {
                Part2.CaretIndex = Part2.Text.Length;
                Part2.Focus();
            }
            else if (e.Key == Key.Right && Part3.CaretIndex == Part3.Text.Length)
            {
                Part4.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.Left && Part3.CaretIndex == 0)
            {
                Part2.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                Part4.Focus();
                e.Handled = true;
            }
            else
            {
                if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9))
                {
                    if (Part3.Text.Length >= 3)
                    {
                        Part4.Focus();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Part4 is the last box: Right is not handled, a period moves nowhere, and a fourth digit
        /// is simply blocked.
        /// </summary>
        private void Part4_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back && Part4.Text == "")
            {
                Part3.CaretIndex = Part3.Text.Length;
                Part3.Focus();
            }
            else if (e.Key == Key.Left && Part4.CaretIndex == 0)
            {
                Part3.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                // Swallowing the period keeps it out of the last box.
                e.Handled = true;
            }
            else
            {
                if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || (e.Key >= Key.D0 && e.Key <= Key.D9))
                {
                    if (Part4.Text.Length >= 3)
                    {
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
