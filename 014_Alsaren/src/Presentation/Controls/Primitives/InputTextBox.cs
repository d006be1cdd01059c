/*
 * A TextBox that ties keyboard focus to a shared soft keyboard. Gaining focus restores the caret
 * brush and calls SoftKeyboard.Instance.Show. Losing focus makes the caret transparent, scrolls
 * back to the start and calls Hide. Setting IsEditing to true moves focus to the box and puts the
 * caret after the last character. An optional FilterAction, such as the two static digit filters,
 * sees each text composition before it is inserted and can block it. The _isGettingFocus flag
 * links the focus handler to the next mouse-up, so a click that brings focus ends with all text
 * selected.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Alsaren.Infrastructure;
using Alsaren.Modules.SoftKeyboardModule;

namespace Alsaren.Presentation.Controls.Primitives
{
    /// <summary>
    ///     An enhanced implementation of TextBox.
    /// </summary>
    /// <remarks>
    ///     TextBox的自定义弹出软键盘控件.
    /// </remarks> 
    public class InputTextBox : TextBox
    {
        public InputTextBox()
        {
            // Validation errors raised on this element go to OnTextValueErrorEvent, which passes
            // the error args to a shared revert command.
            Validation.AddErrorHandler(this, OnTextValueErrorEvent);
            // Setting ContextMenu to null removes the text box's default context menu.
            ContextMenu = null;
        }

        /// <summary>
        /// When true, the text is selected on getting keyboard focus and again on the mouse-up that
        /// follows that focus.
        /// </summary>
        public bool SelectAllOnGotFocus
        {
            get { return (bool) GetValue(SelectAllOnGotFocusProperty); }
            set { SetValue(SelectAllOnGotFocusProperty, value); }
        }

        /// <summary>
        /// Called from OnPreviewTextInput for each composition; setting e.Handled inside it stops
        /// the text from being inserted, and any exception it throws is logged and swallowed.
        /// </summary>
        public Action<TextCompositionEventArgs> FilterAction
        {
            get { return (Action<TextCompositionEventArgs>)GetValue(FilterActionProperty); }
            set { SetValue(FilterActionProperty, value); }
        }

       
        /// <summary>
        /// A change of this property calls OnIsEditingChanged, which acts only when the new value
        /// is true.
        /// </summary>
        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing",  //属性名
           typeof(bool),                                                                                 //属性类型
           typeof(InputTextBox),                                                                            //属性的所有者类型
           new FrameworkPropertyMetadata(false, OnIsEditingPropertyChanged)            //属性元数据
           );

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public static readonly DependencyProperty SelectAllOnGotFocusProperty =
            DependencyProperty.Register("SelectAllOnGotFocus", typeof (bool), typeof (InputTextBox), new PropertyMetadata(false));

        public static readonly DependencyProperty FilterActionProperty =
             DependencyProperty.Register("FilterAction", typeof(Action<TextCompositionEventArgs>), typeof(InputTextBox), new PropertyMetadata(null));


        /// <summary>
        /// Set on getting keyboard focus and cleared on the next mouse-up or on losing focus, so
        /// only the first mouse-up after focus selects all.
        /// </summary>
        private bool _isGettingFocus = false;
       
        /// <summary>
        /// Blocks a composition if any character in it is not a digit.
        /// </summary>
        public static readonly Action<TextCompositionEventArgs> DigitOnlyFilter = OnDigitOnlyFilter;

        /// <summary>
        /// Like DigitOnlyFilter but also lets '.' through; it does not count how many dots the text
        /// already holds.
        /// </summary>
        public static readonly Action<TextCompositionEventArgs> DigitWithDecimalFilter = OnDigitWithDecimalFilter;

        /// <summary>
        /// Holds the caret brush seen while it is still unset, so it can be put back after losing
        /// focus has set the caret to Transparent.
        /// </summary>
        private Brush _defaultCaretBrush;


        static InputTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputTextBox),
                new FrameworkPropertyMetadata(typeof(InputTextBox)));
        }

        private static void OnIsEditingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as InputTextBox;

            if (textBox != null)
            {
                textBox.OnIsEditingChanged();
            }
        }

        private void OnIsEditingChanged()
        {
            if (IsEditing)
            {
                this.Focus();//强制获得焦点

                // For text "123" this selects zero characters at index 3, leaving the caret after
                // the last character; empty text skips the call.
                if (base.Text.Length > 0)
                {
                    Select(base.Text.Length, 0);
                }
            }
        }
        /// <summary>
        /// TextBox输入报错时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextValueErrorEvent(object sender, ValidationErrorEventArgs e)
        {
            ///如果输入错误内容，则调用这个命令作用于控件.
            Commons.ControlUltilities.RevertToBindingSourceValueCommand.Execute(e); //用BindingSource删除调错误的内容
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Capturing only while the field is null keeps the brush from before the first focus
            // loss, instead of the Transparent brush set later.
            if (_defaultCaretBrush == null)
            {
                _defaultCaretBrush = CaretBrush;
            }
            CaretBrush = _defaultCaretBrush;
            SoftKeyboard.Instance.Show();
            _isGettingFocus = true;
            if (SelectAllOnGotFocus)
            {
                // The click that gave focus can still move the caret afterwards, which is why
                // OnMouseUp repeats this selection.
                SelectAll();
            }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            // Later clicks find the flag cleared and can place the caret normally.
            if (SelectAllOnGotFocus && _isGettingFocus)
            {
                SelectAll();
            }

            _isGettingFocus = false;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Hides the caret while unfocused; OnGotKeyboardFocus restores the stored brush.
            CaretBrush = Brushes.Transparent;
            // Shows the start of long text whenever the box is not focused.
            ScrollToHome();
            SoftKeyboard.Instance.Hide(false);
            _isGettingFocus = false;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (FilterAction != null)
            {
                try
                {
                    FilterAction(e);
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError("Failed filter input,ex:{0}", ex);
                }
            }
        }

        /// <summary>
        /// 过滤非数字
        /// </summary>
        /// <param name="e"></param>
        private static void OnDigitOnlyFilter(TextCompositionEventArgs e)
        {
            if (e != null)
            {
                var txt = e.Text;
                // Stops at the first rejected character, e.g. "12a" is marked handled at 'a';
                // empty text is never marked handled.
                for (int i = 0; i < txt.Length; i++)
                {
                    var t = txt[i];
                    if (!char.IsDigit(t))
                    {
                        e.Handled = true;
                        break;
                    }
                }
            }
        }

        private static void OnDigitWithDecimalFilter(TextCompositionEventArgs e)
        {
            if (e != null)
            {
                var txt = e.Text;
                // "3.5" passes; "3,5" is marked handled at the comma.
                for (int i = 0; i < txt.Length; i++)
                {
                    var t = txt[i];
                    if (!char.IsDigit(t) && t!='.')
                    {
                        e.Handled = true;
                        break;
                    }
                }
            }
        }
    }
}
