/*
 * A tab header container that handles the mouse like a button under ClickMode Press, Release or
 * Hover. A click on an unselected tab selects it and runs the parent AlsarenTabControl's Command;
 * a click on an already selected tab raises UserPressed instead. When IsAutoBinding is true,
 * Header, IsEnabled, Visibility and IsSelected are bound to the DataContext, and the bindings are
 * rebuilt on every DataContext change. Becoming selected, or changing Content, ContentTemplate or
 * ContentTemplateSelector while selected, calls the parent's UpdateSelectedItem so its content
 * presenter is refreshed. The parent is found through ItemsControlFromItemContainer, and these
 * steps only log an error when the item is not hosted in an AlsarenTabControl.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Alsaren.Infrastructure;
using Alsaren.Infrastructure.ViewModels;
using Alsaren.Controls.Extensions;

namespace Alsaren.Presentation.Controls.Primitives
{
    [DefaultEvent("IsSelectedChanged")]
    public class AlsarenTabItem : HeaderedContentControl
	{
		#region Data Proerties

        /// <summary>
        /// Registered read-only, so outside code cannot set it through the dependency property. The
        /// CLR setter writes through the key. The default Release means the click fires on
        /// mouse-up.
        /// </summary>
        public static readonly DependencyPropertyKey ClickModePropertyKey = DependencyProperty.RegisterReadOnly("ClickMode", typeof(ClickMode), typeof(AlsarenTabItem), new FrameworkPropertyMetadata(ClickMode.Release));

        public static readonly DependencyProperty ClickModeProperty = ClickModePropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the IsPressed read-only dependency property key.
        /// </summary>
        internal static readonly DependencyPropertyKey IsPressedPropertyKey = DependencyProperty.RegisterReadOnly("IsPressed", typeof(bool), typeof(AlsarenTabItem), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the IsPressed dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty = IsPressedPropertyKey.DependencyProperty;

        /// <summary>
        /// Shares Selector.IsSelectedProperty, so the MultiSelector parent reads and writes the
        /// same property. BindsTwoWayByDefault makes the mode-less auto-binding to IsActive
        /// two-way, so selecting the tab writes back to the DataContext.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = Selector.IsSelectedProperty.AddOwner(typeof(AlsarenTabItem),
		        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, new PropertyChangedCallback(OnIsSelectedChanged)));

        #region Auto Binding

        /// <summary>
        /// 为true时，IsActive绑定到IsSelected时使用IgnoreFalseBoolConverter转换
        /// </summary>
        public static readonly DependencyProperty IgnoreFalseProperty = DependencyProperty.Register("IgnoreFalse", typeof(bool), typeof(AlsarenTabItem), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Read only when SetAutoBinding builds the IsActive binding. Changing it afterwards does
        /// not rebuild an existing binding; the next DataContext change does.
        /// </summary>
        public bool IgnoreFalse
        {
            get
            {
                return (bool)GetValue(IgnoreFalseProperty);
            }
            set
            {
                SetValue(IgnoreFalseProperty, value);
            }
        }
        /// <summary>
        /// 自动绑定
        /// </summary>
        public static readonly DependencyProperty IsAutoBindingProperty = DependencyProperty.Register("IsAutoBinding", typeof(bool),
            typeof(AlsarenTabItem), new UIPropertyMetadata(true, new PropertyChangedCallback(OnIsAutoBindingChanged)));
        #endregion

        #endregion // Data Proerties

        #region Public Properties

        /// <summary>
        /// 标识在单击时使用的行为
        /// </summary>
        [Category("Behavior"), ReadOnly(true), Browsable(false)]
        public ClickMode ClickMode
        {
            get { return (ClickMode)GetValue(ClickModeProperty); }
            set { SetValue(ClickModePropertyKey, value); }
        }

        /// <summary>
        /// 获取一个值，该值指示 TabItem 是否处于按下状态
        /// </summary>
        [Category("Appearance"), ReadOnly(true), Browsable(false)]
        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            protected set { SetValue(IsPressedPropertyKey, value); }
        }

        /// <summary>
        /// 是否选择TabItem
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }


        #endregion // Public Properties

        #region 内部属性
        /// <summary>
        /// Returns null and logs an error when the item is not hosted in a AlsarenTabControl;
        /// callers must check for null.
        /// </summary>
        private AlsarenTabControl TabControlParent
        {
            get
            {
                AlsarenTabControl tabControl = ItemsControl.ItemsControlFromItemContainer(this) as AlsarenTabControl;

                if (tabControl == null)
                {
                    Logger.WriteLineError("TabControlParent is null!");
                }

                return tabControl;
            }
        }
        #endregion // Internal Properties

        #region Instance Member Declarations

        /// <summary> 点击已选中的TabItem时触发
        /// </summary>
		public event EventHandler UserPressed;

		#endregion // 成员声明构造实例

        /// <summary>
        /// Defaults to true. Setting it to false clears the auto-bindings through
        /// OnIsAutoBindingChanged. Setting it back to true binds nothing until the DataContext
        /// changes again.
        /// </summary>
        public bool IsAutoBinding
        {
            get
            {
                return (bool)GetValue(IsAutoBindingProperty);
            }
            set
            {
                SetValue(IsAutoBindingProperty, value);
            }
        }

        #region 构造实例
        /// <summary>
        /// 改变默认构造
        /// </summary>
        static AlsarenTabItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AlsarenTabItem), new FrameworkPropertyMetadata(typeof(AlsarenTabItem)));
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public AlsarenTabItem()
        {
            // Auto-binding is driven entirely by DataContext changes, so the handler is attached
            // for the item's whole lifetime.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The bindings set Source to the DataContext object explicitly instead of inheriting
            // it, so they must be cleared and rebuilt. Otherwise they would stay attached to the
            // previous object.
            if (e.OldValue != null)
            {
                ClearAutoBinidng();
            }

            // When the new DataContext is null, the cleared properties fall back to their
            // non-local values and nothing is rebound.
            if (e.NewValue != null && IsAutoBinding)
            {
                SetAutoBinding();
            }
        }

        /// <summary>
        /// 清除绑定关系 
        /// </summary>
        private void ClearAutoBinidng()
        {
            // Clears any binding on these four properties, including one declared in XAML, not
            // only the ones SetAutoBinding created.
            BindingOperations.ClearBinding(this, AlsarenTabItem.HeaderProperty);
            BindingOperations.ClearBinding(this, AlsarenTabItem.IsEnabledProperty);
            BindingOperations.ClearBinding(this, AlsarenTabItem.VisibilityProperty);

            BindingOperations.ClearBinding(this, AlsarenTabItem.IsSelectedProperty);
        }
        /// <summary>
        /// 根据DataContext建立绑定关系
        /// </summary>
        private void SetAutoBinding()
        {
            if (this.DataContext == null)
            {
                return;
            }
            Binding binding;
            var vm = this.DataContext as IViewModel;
            if (vm != null)
            {
                // Paths are resolved by name on the DataContext at runtime. OneWay keeps the tab
                // from writing back to Description, and the localization converter turns the value
                // into the displayed header.
                binding = new Binding("Description")
                {
                    Mode = BindingMode.OneWay,
                    Source = this.DataContext,
                    Converter = LocalizationConverterExtension.Converter
                };
                this.SetBinding(AlsarenTabItem.HeaderProperty, binding);

                binding = new Binding("IsEnabled")
                {
                    Mode = BindingMode.OneWay,
                    Source = this.DataContext
                };
                this.SetBinding(AlsarenTabItem.IsEnabledProperty, binding);

                // Converts the view model's bool into a Visibility value for the tab.
                binding = new Binding("IsVisible")
                {
                    Mode = BindingMode.OneWay,
                    Source = this.DataContext,
                    Converter = BoolToVisibilityConverterExtension.Converter
                };
                this.SetBinding(AlsarenTabItem.VisibilityProperty, binding);
            }

            // Checked separately from IViewModel, so an object implementing both gets all four
            // bindings, and one implementing only IActiveAware gets just the selection binding.
            var activeAware = this.DataContext as IActiveAware;
            if (activeAware != null)
            {
                // No Mode is given, so the property's default two-way mode applies. The converter
                // is chosen once, from IgnoreFalse at binding time.
                binding = new Binding("IsActive")
                {
                    Source = this.DataContext,
                    Converter = IgnoreFalse ? IgnoreFalseBoolConverterExtension.Converter : null,
                };
        
                this.SetBinding(AlsarenTabItem.IsSelectedProperty, binding);
            }
        }
        #endregion

        #region 鼠标进入、离开、左键按下、松开及移动的处理
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // HandleIsMouseOverChanged returns true only in Hover mode, so enter and leave events
            // are marked handled only then.
            if (HandleIsMouseOverChanged())
            {
                // Makes sure the InputManager won't dispatch this mouse event
                e.Handled = true;
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (HandleIsMouseOverChanged())
            {
                // Makes sure the InputManager won't dispatch this mouse event
                e.Handled = true;
            }
        }

        /// <summary>
        /// In Hover mode, entering the item presses it and clicks at once, and leaving only
        /// releases the press.
        /// </summary>
        private bool HandleIsMouseOverChanged()
        {
            // This only applies to Hover ClickMode.
            if (ClickMode != ClickMode.Hover)
            {
                return false;
            }

            // Update the state to pressed.
            if (IsMouseOver)
            {
                // At this point, the presented UI will be in a pressed state.
                SetIsPressed(true);

                // Since ClickMode.Hover, execute the click.
				OnClick();                
            }
            else
            {
                SetIsPressed(false);
            }

            return true;
        }

        private void SetIsPressed(bool pressed)
        {
            if (pressed)
            {
                SetValue(IsPressedPropertyKey, true);
            }
            else
            {
                // Clearing the local value restores the registered default of false.
                ClearValue(IsPressedPropertyKey);
            }
        }

        /// <summary>
        /// Only presses whose Source is this item and not in Hover mode are handled here. Anything
        /// else passes to the base untouched.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // 事件源是VinnoTabItem本身且非Hover模式时处理
            if (e.Source == this && ClickMode != ClickMode.Hover)
            {
                e.Handled = true;
                Focus();

                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    // Capturing keeps mouse-up and mouse-move coming here even when the pointer
                    // leaves the item. OnMouseMove uses that to track whether the press still
                    // counts.
                    CaptureMouse();
                    // Update the state to pressed.
                    if (!IsPressed)
                    {
                        SetIsPressed(true);
                    }
                }

				if (ClickMode == ClickMode.Press)
				{
					bool success = true;
					try
					{
						OnClick();
						success = false;
					}
					finally
					{
						if (success)
						{
							SetIsPressed(false);
							ReleaseMouseCapture();
						}
					}
				}
                
            }

            base.OnMouseLeftButtonDown(e);
        }
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.Source == this && ClickMode != ClickMode.Hover)
            {
                e.Handled = true;

                // Computed before releasing capture, because ReleaseMouseCapture triggers
                // OnLostMouseCapture, which clears IsPressed. Example: pressing, dragging outside
                // and releasing leaves IsPressed false from UpdateIsPressed, so no click fires.
                bool needClick = IsPressed && ClickMode == ClickMode.Release;

                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }

                // ClickMode.Release dictates execution on Mouse Released.
                // Execute the click command.
                if (needClick)
                {
                    OnClick();
                }
            }

            base.OnMouseLeftButtonUp(e);
        }
        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);

            // Releasing the capture ends the press.
            if (e.OriginalSource == this && ClickMode != ClickMode.Hover)
            {
                SetIsPressed(false);
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            

            // Tracks only during a captured press with the left button still down. Moves without
            // capture or without the button are passed on unhandled.
            if ((ClickMode != ClickMode.Hover) 
                && IsMouseCaptured 
                && (Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed))
            {
                UpdateIsPressed();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Positions the mouse related to the current width and height, and sets the IsPressed.
        /// </summary>
        private void UpdateIsPressed()
        {
            // Are we in the button's client area?

            Point p = Mouse.PrimaryDevice.GetPosition(this);
            // Bounds are inclusive in the item's own coordinates. With an ActualWidth of 80, X =
            // 80 still counts as inside, but X = 80.5 does not.
            if ((p.X >= 0) && (p.X <= ActualWidth) && (p.Y >= 0) && (p.Y <= ActualHeight))
            {
                if (!IsPressed)
                {
                    SetIsPressed(true);
                }
            }
            else
            {
                if (IsPressed)
                {
                    SetIsPressed(false);
                }
            }
        }
        #endregion
        #region 内容更改(TabControl更新)
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Only the selected tab's presenter is visible, so only then is the parent asked to
            // refresh. Unselected tabs are rewritten later by CreateChildContentPresenter when
            // they become selected.
            if (IsSelected)
            {
                var tabControl = TabControlParent;
                if (tabControl != null)
                {
                    tabControl.UpdateSelectedItem();
                }
            }
        }

        protected override void OnContentTemplateChanged(DataTemplate oldContentTemplate, DataTemplate newContentTemplate)
        {
            base.OnContentTemplateChanged(oldContentTemplate, newContentTemplate);

            if (IsSelected)
            {
                var tabControl = TabControlParent;
                if (tabControl != null)
                {
                    tabControl.UpdateSelectedItem();
                }
            }
        }

        protected override void OnContentTemplateSelectorChanged(DataTemplateSelector oldContentTemplateSelector, DataTemplateSelector newContentTemplateSelector)
        {
            base.OnContentTemplateSelectorChanged(oldContentTemplateSelector, newContentTemplateSelector);

            if (IsSelected)
            {
                var tabControl = TabControlParent;
                if (tabControl != null)
                {
                    tabControl.UpdateSelectedItem();
                }
            }
        }
        #endregion
        #region CustomEvent
        private static void OnIsAutoBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as AlsarenTabItem;
            if (ctrl == null)
            {
                return;
            }

            var newValue = (bool)e.NewValue;
            if (!newValue)
            {
                ctrl.ClearAutoBinidng();
            }
        }

        #endregion

        #region 调用检查绑定

        /// <summary>
        /// Turns every IsSelected change, whether from the parent, a binding or a click, into
        /// Selector's Selected or Unselected routed event raised from this item.
        /// </summary>
        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabItem = d as AlsarenTabItem;
            if (tabItem == null)
            {
                return;
            }

            bool selected = (bool)e.NewValue;
            if (selected)
            {
                tabItem.OnSelected(new RoutedEventArgs(Selector.SelectedEvent, tabItem));
            }
            else
            {
                tabItem.OnUnselected(new RoutedEventArgs(Selector.UnselectedEvent, tabItem));
            }
        }

        /// <summary>
        /// Called when this item is selected
        /// </summary>
        /// <param name="e">Event Args</param>
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		protected virtual void OnSelected(RoutedEventArgs e)
        {
            HandleIsSelectedChanged(e);
        }

        /// <summary>
        /// Called when this item is unselected
        /// </summary>
        /// <param name="e">Event Args</param>
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		protected virtual void OnUnselected(RoutedEventArgs e)
        {
            HandleIsSelectedChanged(e);
        }

        private void HandleIsSelectedChanged(RoutedEventArgs e)
        {
            // The routed event is raised first. Only becoming selected triggers the parent
            // refresh; on deselection, only the event is raised.
            RaiseEvent(e);

            if (IsSelected)
            {
                AlsarenTabControl tabControl = TabControlParent;
                if (tabControl != null)
                {
                    tabControl.UpdateSelectedItem();
                }
            }
        }
		#endregion //Base Class Overrides

        #region Event Handling
        
        /// <summary>
        /// 点击TabItem时的处理：未选中时选中并执行命令，已选中时触发UserPressed
        /// </summary>
        private void OnClick()
        {
            // Builds text describing the header for the audit scope. A ViewModel header
            // contributes its Description, and anything else is formatted as a string, with a null
            // Header giving an empty string.
            var vm = Header as ViewModel;
            var headerStr = string.Empty;
            if (vm != null)
            {
                headerStr = vm.Description;
            }
            else
            {
                headerStr = string.Format("{0}", Header);
            }

            // Three outcomes: an unselected, enabled tab is selected and runs the command; a
            // selected, enabled tab raises UserPressed; a disabled tab does nothing.
            if (!IsSelected && IsEnabled)
            {
                using (new AuditTrial("User Clickes TabItem {0} ", headerStr))
                {
                    AlsarenTabControl tabParent = TabControlParent;
                    if (tabParent != null)
                    {
                        // IsSelected is written only when selection may flow out of the control.
                        // Example: with SelectedItem bound OneWay, the click doesn't select the
                        // tab but still executes the Command, which is left to change the
                        // selection.
                        if (tabParent.SelectedItemBindingMode == BindingMode.TwoWay
                            || tabParent.SelectedItemBindingMode == BindingMode.OneWayToSource)
                        {
                            IsSelected = true;
                        }

                        if (tabParent.Command != null)
                        {
                            // The parameter is this tab's DataContext, not the parent's
                            // CommandParameter.
                            tabParent.Command.Execute(DataContext);
                        }                   
                    }
                }
            }
            else if (IsEnabled)
            {
                using (new AuditTrial("User Clickes TabItem {0} ", headerStr))
                {
                    if (UserPressed != null)
                    {
                        // Raised only for a click on the tab that is already selected.
                        UserPressed(this, new EventArgs());
                    }
                }
            }
        }

		#endregion // Event Handling
	}
}
